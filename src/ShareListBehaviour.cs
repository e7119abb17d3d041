/*
 * Shows the "more games" page as a main panel without ads: on show it puts up the back bar in
 * place of the game bar, routes its click to return to options, and sets the localized header.
 */
using UnityEngine;

/// <summary>
/// The "more games" panel that options opens: the maker's other games, on its web site.
/// </summary>
public class ShareListBehaviour : NorvitiaPanel
{
	public tk2dTextMesh LabelHeader;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainShare;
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
		// Clears the active swipe list, so no list stays set as the swipe target while this panel
		// shows.
		tk2dUIScrollableArea.ActiveSwipeList = null;

		SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(true);
		SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive(false);
		SceneMain.Instance.OnPanelBarBackClicked = ButtonBack;

		LabelHeader.text = Globals.textManager.GetText("MORE GAMES", "");
		// Commit is needed for the new header text to appear.
		LabelHeader.Commit();
	}

	public void ButtonBack()
	{
		SceneMain.Instance.TheOptionsBehaviour.Activate(-1f);
	}

	public void ButtonMoreGames()
	{
		Application.OpenURL("https://www.puzzlestudio.example/");
	}
}
