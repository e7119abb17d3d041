// Stand-in for 2D Toolkit's tk2dUIItem: a pressable UI element raising down, click and release as C#
// events. There is no touch input: the host taps an item with SimulateClick().
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnClick;
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnReleaseUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;

	/// Transforms added to, and left out of, the collider fit made by Globals.FixColliderBounds.
	public Transform[] editorExtraBounds = new Transform[0];
	public Transform[] editorIgnoreBounds = new Transform[0];

	/// A tap: down, click, release, in that order, as a press released over the item is raised. The
	/// game's tiles (PackBase, PieceSetItem) rely on the click coming before the release. Returns false
	/// and does nothing when the item is disabled or inactive.
	public bool SimulateClick()
	{
		if (!isActiveAndEnabled) return false;
		if (OnDownUIItem != null) OnDownUIItem(this);
		if (OnClick != null) OnClick();
		if (OnClickUIItem != null) OnClickUIItem(this);
		if (OnReleaseUIItem != null) OnReleaseUIItem(this);
		return true;
	}
}
