// Stand-in for the FingerGestures library's manager: ScreenDPI, and the host's input entry points.
// SimulateDrag plays a one-finger drag over frames (Started, Updated each step, Ended) to every enabled
// DragRecognizer; SimulateTap hands a tap to every enabled TapRecognizer.
// Positions are screen pixels (Camera.WorldToScreenPoint turns world units into them).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public class Finger
	{
		public int Index;
	}

	/// Dots per inch of the screen, for physical sizes: 96, as the screen does not say.
	public static float ScreenDPI { get { return 96f; } }

	private static FingerGestures instance;

	/// The object that runs simulated gestures, made on first use and kept across scenes.
	public static FingerGestures Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("FingerGestures").AddComponent<FingerGestures>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	/// Drags finger 0 from one screen point to another: Started this frame, then one Updated per step
	/// on the following frames, then Ended on the frame after the last step.
	public static Coroutine SimulateDrag(Vector2 fromScreen, Vector2 toScreen, int steps)
	{
		return Instance.StartCoroutine(Instance.PlayDrag(fromScreen, toScreen, Mathf.Max(1, steps)));
	}

	/// Taps finger 0 at a screen point.
	public static void SimulateTap(Vector2 screen)
	{
		foreach (TapRecognizer r in Recognizers<TapRecognizer>())
		{
			var gesture = new TapGesture { StartPosition = screen, Position = screen, State = GestureRecognitionState.Ended };
			gesture.Fingers.Add(new Finger { Index = 0 });
			r.Send(gesture);
		}
	}

	private IEnumerator PlayDrag(Vector2 from, Vector2 to, int steps)
	{
		var finger = new Finger { Index = 0 };
		var drags = new Dictionary<DragRecognizer, DragGesture>();
		foreach (DragRecognizer r in Recognizers<DragRecognizer>())
		{
			var gesture = new DragGesture { StartPosition = from, Position = from, State = GestureRecognitionState.Started };
			gesture.Fingers.Add(finger);
			drags[r] = gesture;
		}
		Raise(drags, from);
		for (int i = 1; i <= steps; i++)
		{
			yield return null;
			SetState(drags, GestureRecognitionState.InProgress);
			Raise(drags, from + (to - from) * ((float)i / steps));
		}
		yield return null;
		SetState(drags, GestureRecognitionState.Ended);
		Raise(drags, to);
	}

	private static void SetState(Dictionary<DragRecognizer, DragGesture> drags, GestureRecognitionState state)
	{
		foreach (DragGesture g in drags.Values) g.State = state;
	}

	private static void Raise(Dictionary<DragRecognizer, DragGesture> drags, Vector2 position)
	{
		foreach (KeyValuePair<DragRecognizer, DragGesture> pair in drags)
		{
			if (pair.Key == null || !pair.Key.isActiveAndEnabled) continue;
			pair.Value.Position = position;
			pair.Key.Send(pair.Value);
		}
	}

	private static List<T> Recognizers<T>() where T : GestureRecognizer
	{
		var list = new List<T>();
		foreach (GestureRecognizer r in GestureRecognizer.Enabled)
			if (r is T && r.isActiveAndEnabled) list.Add((T)r);
		return list;
	}
}
