using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The sound effects and the audio sources on this object that play them in turn, so a new sound
/// takes the source that has played longest. Sounds play at the options' sound volume.
/// </summary>
public class SoundCore : MonoBehaviour
{
	public const int NUM_AUDIO_SOURCES = 8;

	public AudioClip SoundGotStar;
	public AudioClip SoundPlacedPiece;

	private List<AudioSource> ListAudioSources = new List<AudioSource>();
	private int nextAudioSource = 0;

	public AudioSource GetNextAudioSource()
	{
		if (ListAudioSources.Count == 0)
		{
			ListAudioSources.AddRange(GetComponents<AudioSource>());
			while (ListAudioSources.Count < NUM_AUDIO_SOURCES)
			{
				ListAudioSources.Add(gameObject.AddComponent<AudioSource>());
			}
		}

		AudioSource src = ListAudioSources[nextAudioSource];
		nextAudioSource = (nextAudioSource + 1) % ListAudioSources.Count;
		src.Stop();

		return src;
	}

	public void PlaySound(AudioSource source)
	{
		source.volume = Globals.options.SoundVolume;

		if (source.volume > 0)
		{
			source.Play();
		}
	}
}
