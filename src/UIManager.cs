/*
 * Sets the death overlay image's colour when asked.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public Image deathOverlay;

    public void SetDeathOverlay(Color color)
    {
        deathOverlay.color = color;
    }
}
