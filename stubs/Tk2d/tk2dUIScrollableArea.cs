// Stand-in for 2D Toolkit's tk2dUIScrollableArea with the maker's additions (ActiveSwipeList, sorted
// children, snapping): a scrolled list whose Value 0..1 moves contentContainer by Value * (ContentLength -
// VisibleAreaLength) along its axis, kept in step with its scrollBar, raising OnScroll and the message.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }

	/// The list a swipe is moving now; null when none. Panels clear it on showing.
	public static tk2dUIScrollableArea ActiveSwipeList;

	public Axes scrollAxes = Axes.YAxis;
	public GameObject contentContainer;
	public tk2dUIScrollbar scrollBar;
	public GameObject sendMessageTarget;
	public string SendMessageOnScrollMethodName = "";
	public event Action<tk2dUIScrollableArea> OnScroll;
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
		get { return visibleAreaLength; }
		set { visibleAreaLength = value; UpdateScrollbarPosition(); }
	}

	public float Value
	{
		get { return percent; }
		set
		{
			percent = Mathf.Clamp01(value);
			UpdateScrollbarPosition();
			if (OnScroll != null) OnScroll(this);
			if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnScrollMethodName))
				sendMessageTarget.SendMessage(SendMessageOnScrollMethodName, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnEnable()
	{
		if (scrollBar != null) scrollBar.OnScroll += ScrollbarMoved;
	}

	private void OnDisable()
	{
		if (scrollBar != null) scrollBar.OnScroll -= ScrollbarMoved;
		if (ActiveSwipeList == this) ActiveSwipeList = null;
	}

	private void ScrollbarMoved(tk2dUIScrollbar bar)
	{
		Value = bar.Value;
	}

	/// Puts the content where Value says and the scrollbar in step with it.
	public void UpdateScrollbarPosition()
	{
		if (contentContainer != null)
		{
			float offset = percent * Mathf.Max(0f, contentLength - visibleAreaLength);
			Vector3 p = contentContainer.transform.localPosition;
			if (scrollAxes == Axes.YAxis) p.y = offset; else p.x = -offset;
			contentContainer.transform.localPosition = p;
		}
		if (scrollBar != null) scrollBar.SetScrollPercentWithoutEvent(percent);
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
