/*
 * Holds the GameSettings instance, created along with the component.
 */
using UnityEngine;

public class SettingsManager : MonoBehaviour
{
    public GameSettings gameSettings = new GameSettings();
}
