// Stand-in for 2D Toolkit's tk2dUIItem: a pressable UI element raising down, click and release as C#
// events and as messages to sendMessageTarget. There is no touch input: the host taps an item with
// SimulateClick().
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown;
	public event Action OnRelease;
	public event Action OnClick;
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnReleaseUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;

	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "";
	public string SendMessageOnReleaseMethodName = "";
	public string SendMessageOnClickMethodName = "";

	/// Transforms added to, and left out of, the collider fit made by Globals.FixColliderBounds.
	public Transform[] editorExtraBounds = new Transform[0];
	public Transform[] editorIgnoreBounds = new Transform[0];

	/// A tap: down, click, release, in that order, as a press released over the item is raised. The
	/// game's tiles (PackBase, PieceSetItem) rely on the click coming before the release. Returns false
	/// and does nothing when the item is disabled or inactive.
	public bool SimulateClick()
	{
		if (!isActiveAndEnabled) return false;
		Raise(OnDown, OnDownUIItem, SendMessageOnDownMethodName);
		Raise(OnClick, OnClickUIItem, SendMessageOnClickMethodName);
		Raise(OnRelease, OnReleaseUIItem, SendMessageOnReleaseMethodName);
		return true;
	}

	private void Raise(Action plain, Action<tk2dUIItem> withItem, string methodName)
	{
		if (plain != null) plain();
		if (withItem != null) withItem(this);
		if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
			sendMessageTarget.SendMessage(methodName, this, SendMessageOptions.RequireReceiver);
	}
}
