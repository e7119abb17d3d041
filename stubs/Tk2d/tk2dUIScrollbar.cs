// Stand-in for 2D Toolkit's tk2dUIScrollbar (also used as a slider): keeps its value 0..1 and raises
// OnScroll whenever it is set.
using System;
using UnityEngine;

public class tk2dUIScrollbar : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }

	public Axes scrollAxes = Axes.YAxis;
	/// Length of the bar in world units.
	public float scrollBarLength;
	/// The maker's fixed mouse-wheel step as a fraction of the content; kept (the host has no wheel).
	public float WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 0.1f;
	public event Action<tk2dUIScrollbar> OnScroll;

	private float percent;

	public float Value
	{
		get { return percent; }
		set
		{
			percent = Mathf.Clamp01(value);
			if (OnScroll != null) OnScroll(this);
		}
	}
}
