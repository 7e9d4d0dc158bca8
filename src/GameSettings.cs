/// <summary>
/// Player settings; look sensitivity starts at 1.
/// </summary>
public class GameSettings
{
    public float lookSensitivity = 1;
}
