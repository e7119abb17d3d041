using UnityEngine;

/// <summary>
/// The credits panel, opened from options; it also holds the second promo code check.
/// </summary>
public class CreditsBehaviour : NorvitiaPanel
{
	public tk2dTextMesh LabelHeader;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainCredits;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}

	public override bool HasAds()
	{
		return false;
	}

	public override void OnShow()
	{
		tk2dUIScrollableArea.ActiveSwipeList = null;

		SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(true);
		SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive(false);
		SceneMain.Instance.OnPanelBarBackClicked = ButtonBack;

		LabelHeader.text = Globals.textManager.GetText("CREDITS", "");
		LabelHeader.Commit();
	}

	public void ButtonBack()
	{
		SceneMain.Instance.TheOptionsBehaviour.Activate(-1f);
	}

	/// <summary>
	/// The second code check. Its rule is not part of this code, so the check stays in force
	/// and no code passes it.
	/// </summary>
	public bool SjekkTallet2(string code, bool flag)
	{
		return false;
	}
}
