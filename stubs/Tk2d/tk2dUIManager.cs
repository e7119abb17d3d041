// Stand-in for 2D Toolkit's tk2dUIManager and tk2dUIAudioManager. Touches are not read (the host taps
// items with tk2dUIItem.SimulateClick); the audio manager owns the AudioSource UI sounds play through.
using UnityEngine;

public class tk2dUIManager : MonoBehaviour
{
	/// The maker's guard that the 2D Toolkit in use carries their changes; this stand-in is written with
	/// them, so there is nothing to find.
	public static void KxCheckForModification()
	{
	}
}

public class tk2dUIAudioManager : MonoBehaviour
{
	private static tk2dUIAudioManager instance;
	private AudioSource source;

	/// The scene's audio manager, made on first use when the scene has none.
	public static tk2dUIAudioManager Instance
	{
		get
		{
			if (instance == null) instance = FindObjectOfType<tk2dUIAudioManager>();
			if (instance == null) instance = new GameObject("tk2dUIAudioManager").AddComponent<tk2dUIAudioManager>();
			return instance;
		}
	}

	public AudioSource audioSrc
	{
		get
		{
			if (source == null) source = GetComponent<AudioSource>();
			if (source == null) source = gameObject.AddComponent<AudioSource>();
			return source;
		}
	}
}
