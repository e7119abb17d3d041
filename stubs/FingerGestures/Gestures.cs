// Stand-in for the FingerGestures library's gesture events (Gesture, ContinuousGesture, DragGesture,
// TapGesture, PinchGesture): what a recognizer hands to the OnDrag/OnTap/OnPinch message receivers.
// Positions are in screen pixels.
using System.Collections.Generic;
using UnityEngine;

public enum GestureRecognitionState { Ready, Started, InProgress, Ended, Failed }

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public class Gesture
{
	public GestureRecognitionState State = GestureRecognitionState.Ready;
	public Vector2 StartPosition;
	public Vector2 Position;
	public List<FingerGestures.Finger> Fingers = new List<FingerGestures.Finger>();
}

/// A gesture that lasts over frames: Started, then Updated each frame, then Ended.
public class ContinuousGesture : Gesture
{
	public ContinuousGesturePhase Phase
	{
		get
		{
			switch (State)
			{
				case GestureRecognitionState.Started: return ContinuousGesturePhase.Started;
				case GestureRecognitionState.InProgress: return ContinuousGesturePhase.Updated;
				case GestureRecognitionState.Ended: return ContinuousGesturePhase.Ended;
				default: return ContinuousGesturePhase.None;
			}
		}
	}
}

public class DragGesture : ContinuousGesture
{
}

public class TapGesture : Gesture
{
}

/// Two-finger pinch; the host has one finger, so none is ever raised.
public class PinchGesture : ContinuousGesture
{
}
