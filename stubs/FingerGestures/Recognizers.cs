// Stand-in for the FingerGestures library's recognizers (DragRecognizer, TapRecognizer): components that,
// while enabled, receive the gestures FingerGestures plays and send each to their GameObject by SendMessage,
// as "OnDrag" / "OnTap".
using System.Collections.Generic;
using UnityEngine;

public abstract class GestureRecognizer : MonoBehaviour
{
	internal static readonly List<GestureRecognizer> Enabled = new List<GestureRecognizer>();

	protected abstract string DefaultEventMessageName { get; }

	private void OnEnable() { Enabled.Add(this); }
	private void OnDisable() { Enabled.Remove(this); }

	internal void Send(Gesture gesture)
	{
		gameObject.SendMessage(DefaultEventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
	}
}

public class DragRecognizer : GestureRecognizer
{
	protected override string DefaultEventMessageName { get { return "OnDrag"; } }
}

public class TapRecognizer : GestureRecognizer
{
	protected override string DefaultEventMessageName { get { return "OnTap"; } }
}
