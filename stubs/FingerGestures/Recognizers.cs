// Stand-in for the FingerGestures library's recognizers (DragRecognizer, TapRecognizer): components that,
// while enabled, receive the gestures FingerGestures plays and send each to their GameObject (or
// EventMessageTarget) by SendMessage, as "OnDrag" / "OnTap" unless EventMessageName says otherwise.
using System.Collections.Generic;
using UnityEngine;

public abstract class GestureRecognizer : MonoBehaviour
{
	internal static readonly List<GestureRecognizer> Enabled = new List<GestureRecognizer>();

	public string EventMessageName = "";
	public GameObject EventMessageTarget;

	protected abstract string DefaultEventMessageName { get; }

	private void OnEnable() { Enabled.Add(this); }
	private void OnDisable() { Enabled.Remove(this); }

	internal void Send(Gesture gesture)
	{
		GameObject target = EventMessageTarget != null ? EventMessageTarget : gameObject;
		string method = string.IsNullOrEmpty(EventMessageName) ? DefaultEventMessageName : EventMessageName;
		target.SendMessage(method, gesture, SendMessageOptions.DontRequireReceiver);
	}
}

public class DragRecognizer : GestureRecognizer
{
	protected override string DefaultEventMessageName { get { return "OnDrag"; } }
}

public class TapRecognizer : GestureRecognizer
{
	/// Taps in a row this recognizer waits for (2 for a double tap sent as "OnDoubleTap").
	public int RequiredTaps = 1;

	protected override string DefaultEventMessageName { get { return "OnTap"; } }
}
