using UnityEngine;

/// <summary>
/// The sound effects and the pool of audio sources that plays them. Declared for the build; a
/// later issue fills it.
/// </summary>
public class SoundCore : MonoBehaviour
{
    public AudioClip SoundGotStar;
    public AudioClip SoundPlacedPiece;

    public AudioSource GetNextAudioSource()
    {
        throw new System.NotImplementedException();
    }

    public void PlaySound(AudioSource source)
    {
        throw new System.NotImplementedException();
    }
}
