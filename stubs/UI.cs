//stand-in for Unity's UI and scene management: the overlay image the UI colours
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
