using UnityEngine;
using KxTween;

/// <summary>
/// The stars panel: slides in from the top showing Options.StarsCount. AddStars adds won stars to
/// the count, which then counts up on the label; shown by AddStars alone, the panel slides out
/// again after a few seconds, while Show keeps it until Hide.
/// </summary>
public class StarsBehaviour : NorvitiaMonoBehaviour
{
	public const float SHOW_TIME = 0.5f;
	public const float AUTO_HIDE_TIME = 3f;

	public tk2dTextMesh LabelStars;
	public bool IsShowing = false;

	private int shownStars = 0;
	private bool autoHide = false;
	private Tween tweenPanel = null;

	public void Show()
	{
		autoHide = false;
		CancelInvoke("Hide");

		if (IsShowing)
		{
			return;
		}
		IsShowing = true;

		shownStars = Globals.options.StarsCount;
		SetLabel();

		Transform panel = SceneMain.Instance.TransformPanelStars;
		panel.SetWithCurrentZ(SceneMain.POSITION_TOP_SMALL_PANEL_HIDE);
		panel.gameObject.SetActive(true);
		MovePanel(Vector3.zero);
	}

	public void Hide()
	{
		if (!IsShowing)
		{
			return;
		}
		IsShowing = false;
		autoHide = false;
		CancelInvoke("Hide");

		MovePanel(SceneMain.POSITION_TOP_SMALL_PANEL_HIDE).Then(TweenFinishedHide);
	}

	public void AddStars(int stars)
	{
		if (!IsShowing || autoHide)
		{
			Show();
			autoHide = true;
			Invoke("Hide", AUTO_HIDE_TIME);
		}

		Globals.options.StarsCount += stars;

		// Goals that count stars may be reached now.
		Globals.goalManager.CheckGoals();
	}

	private Tween MovePanel(Vector3 position)
	{
		if (tweenPanel != null)
		{
			tweenPanel.Stop();
		}

		Transform panel = SceneMain.Instance.TransformPanelStars;
		tweenPanel = TweenXYZ.Add(panel.gameObject, SHOW_TIME, new Vector3(position.x, position.y, panel.localPosition.z)).EaseOutSine();
		return tweenPanel;
	}

	private void TweenFinishedHide()
	{
		SceneMain.Instance.TransformPanelStars.gameObject.SetActive(false);
	}

	private void Update()
	{
		// Counts toward the total in shrinking steps, a tenth of what is left each frame.
		int stars = Globals.options.StarsCount;
		if (IsShowing && shownStars != stars)
		{
			int step = Mathf.Max(1, Mathf.Abs(stars - shownStars) / 10);
			shownStars += (stars > shownStars) ? step : -step;
			SetLabel();
		}
	}

	private void SetLabel()
	{
		LabelStars.text = shownStars.ToString();
		LabelStars.maxChars = LabelStars.text.Length;
		LabelStars.Commit();
	}
}
