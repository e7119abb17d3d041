using UnityEngine;

/// <summary>
/// Plays the music at the options' volume. Declared for the build; a later issue fills it.
/// </summary>
public class MusicPlayer : MonoBehaviour
{
    public void UpdateVolume()
    {
        throw new System.NotImplementedException();
    }
}
