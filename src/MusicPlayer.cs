using UnityEngine;

/// <summary>
/// Plays the music in a loop at the options' music volume; at volume 0 the music stops.
/// </summary>
public class MusicPlayer : MonoBehaviour
{
	public AudioSource AudioSourceMusic;

	private void Start()
	{
		AudioSourceMusic.loop = true;
		AudioSourceMusic.spatialBlend = 0;

		UpdateVolume();
	}

	public void UpdateVolume()
	{
		AudioSourceMusic.volume = Globals.options.MusicVolume;

		if (AudioSourceMusic.volume > 0)
		{
			if (!AudioSourceMusic.isPlaying)
			{
				AudioSourceMusic.Play();
			}
		}
		else
		{
			AudioSourceMusic.Stop();
		}
	}
}
