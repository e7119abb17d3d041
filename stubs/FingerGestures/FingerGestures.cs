// Stand-in for the FingerGestures library's manager: ScreenDPI, and the host's input entry points.
// SimulateDrag plays a one-finger drag over frames (Started, Updated each step, Ended) to every enabled
// DragRecognizer; SimulateTap hands a tap to every enabled TapRecognizer waiting for that many taps.
// Positions are screen pixels (Camera.WorldToScreenPoint turns world units into them).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public class Finger
	{
		public int Index;
		public Vector2 Position;
	}

	/// Dots per inch of the screen, for physical sizes (96 when the screen does not say).
	public static float ScreenDPI { get { return Screen.dpi > 0f ? Screen.dpi : 96f; } }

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

	/// Taps finger 0 at a screen point, taps times in a row; returns the number of recognizers reached.
	public static int SimulateTap(Vector2 screen, int taps = 1)
	{
		int reached = 0;
		foreach (TapRecognizer r in Recognizers<TapRecognizer>())
		{
			if (r.RequiredTaps != taps) continue;
			var gesture = new TapGesture { Taps = taps, StartPosition = screen, Position = screen, State = GestureRecognitionState.Ended };
			gesture.Fingers.Add(new Finger { Index = 0, Position = screen });
			r.Send(gesture);
			reached++;
		}
		return reached;
	}

	private IEnumerator PlayDrag(Vector2 from, Vector2 to, int steps)
	{
		float startTime = Time.time;
		var finger = new Finger { Index = 0, Position = from };
		var drags = new Dictionary<DragRecognizer, DragGesture>();
		foreach (DragRecognizer r in Recognizers<DragRecognizer>())
		{
			var gesture = new DragGesture { StartPosition = from, Position = from, State = GestureRecognitionState.Started };
			gesture.Fingers.Add(finger);
			drags[r] = gesture;
		}
		Raise(drags, from, startTime);
		for (int i = 1; i <= steps; i++)
		{
			yield return null;
			SetState(drags, GestureRecognitionState.InProgress);
			Raise(drags, from + (to - from) * ((float)i / steps), startTime);
		}
		yield return null;
		SetState(drags, GestureRecognitionState.Ended);
		Raise(drags, to, startTime);
	}

	private static void SetState(Dictionary<DragRecognizer, DragGesture> drags, GestureRecognitionState state)
	{
		foreach (DragGesture g in drags.Values) g.State = state;
	}

	private static void Raise(Dictionary<DragRecognizer, DragGesture> drags, Vector2 position, float startTime)
	{
		foreach (KeyValuePair<DragRecognizer, DragGesture> pair in drags)
		{
			if (pair.Key == null || !pair.Key.isActiveAndEnabled) continue;
			DragGesture g = pair.Value;
			g.DeltaMove = position - g.Position;
			g.TotalMove = position - g.StartPosition;
			g.Position = position;
			g.Fingers[0].Position = position;
			g.ElapsedTime = Time.time - startTime;
			pair.Key.Send(g);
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
