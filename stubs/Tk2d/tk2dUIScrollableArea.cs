// Stand-in for 2D Toolkit's tk2dUIScrollableArea with the maker's additions (ActiveSwipeList, sorted
// children, snapping): a scrolled list whose Value 0..1 moves contentContainer by Value * (ContentLength -
// VisibleAreaLength) along its axis.
using System.Collections.Generic;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }

	/// The list a swipe is moving now; null when none. Panels clear it on showing.
	public static tk2dUIScrollableArea ActiveSwipeList;

	public Axes scrollAxes = Axes.YAxis;
	public GameObject contentContainer;
	/// Active children of contentContainer in scroll order, filled by SortChildrenList.
	public List<Transform> SortedChildren = new List<Transform>();

	[SerializeField] private float contentLength;
	[SerializeField] private float visibleAreaLength;
	private float percent;

	public float ContentLength
	{
		get { return contentLength; }
		set { contentLength = value; UpdateScrollbarPosition(); }
	}

	public float VisibleAreaLength
	{
		set { visibleAreaLength = value; UpdateScrollbarPosition(); }
	}

	public float Value
	{
		set { percent = Mathf.Clamp01(value); UpdateScrollbarPosition(); }
	}

	private void OnDisable()
	{
		if (ActiveSwipeList == this) ActiveSwipeList = null;
	}

	/// Puts the content where Value says.
	public void UpdateScrollbarPosition()
	{
		if (contentContainer != null)
		{
			float offset = percent * Mathf.Max(0f, contentLength - visibleAreaLength);
			Vector3 p = contentContainer.transform.localPosition;
			if (scrollAxes == Axes.YAxis) p.y = offset; else p.x = -offset;
			contentContainer.transform.localPosition = p;
		}
	}

	/// Ends a swipe on this list (there is no fling to stop here).
	public void StopScrolling()
	{
		if (ActiveSwipeList == this) ActiveSwipeList = null;
	}

	public void SortChildrenList()
	{
		SortedChildren.Clear();
		if (contentContainer == null) return;
		foreach (Transform child in contentContainer.transform)
			if (child.gameObject.activeSelf) SortedChildren.Add(child);
		SortedChildren.Sort((a, b) => scrollAxes == Axes.XAxis
			? a.localPosition.x.CompareTo(b.localPosition.x)
			: b.localPosition.y.CompareTo(a.localPosition.y));
	}

	public void SnapScrollToFirstItem()
	{
		SnapScrollToItem(0);
	}

	/// Scrolls so that sorted child index starts the visible area.
	public void SnapScrollToItem(int index)
	{
		if (index < 0 || index >= SortedChildren.Count) return;
		float room = contentLength - visibleAreaLength;
		Vector3 p = SortedChildren[index].localPosition;
		Value = room > 0f ? (scrollAxes == Axes.XAxis ? p.x : -p.y) / room : 0f;
	}
}
