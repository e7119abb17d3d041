/*
 * Help panel on the main panel layer with no ads. Each time it is shown, it takes over the shared
 * back bar, resets its scroll state and shows or hides the restore-purchases header depending on
 * the platform type.
 */
using UnityEngine;

public class HelpBehaviour : NorvitiaPanel
{
	public GameObject GoHeaderRestore;
	public GameObject GoHeaderPlaying;
	public GameObject GoHeaderStars;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainHelp;
	}
	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}
	public override bool HasAds()
	{
		return false;
	}

	public tk2dUIScrollableArea ScrollableArea;
	public tk2dUIScrollbar Scrollbar;
	public ScrollHelperBehavior ScrollHelper;
	public GuiAnchor AnchorStars;


	public void Start()
	{
	}


	public override void OnShow()
	{
		//Make sure buttons work here
		tk2dUIScrollableArea.ActiveSwipeList = null;

		//Make sure the back button is there
		SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(true);
		SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive(false);
		// The shared back bar now routes its click to ButtonBack until another panel replaces the
		// callback.
		SceneMain.Instance.OnPanelBarBackClicked = ButtonBack;

		// A fixed step of 35 as a fraction of the content length; content 700 long gives 0.05 per
		// wheel step.
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 35f / ScrollableArea.ContentLength;
		ScrollHelper.FadeInScrollbar(1.5f);

		Scrollbar.Value = 0f;

		// Outside the three listed platform types, the restore header is hidden and the scrollbar
		// starts 12% down instead of at the top.
		if((NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.GooglePlay) &&
			(NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.MacAppStore) &&
		   (NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.PC))
		{
			GoHeaderRestore.SetActive(false);
			Scrollbar.Value = 0.12f;
		}
		else
		{
			GoHeaderRestore.SetActive(true);
		}
	}

	private void OnScroll()
	{
		// Re-shows the scrollbar on each scroll, using the same value as OnShow.
		ScrollHelper.FadeInScrollbar(1.5f);
	}




	public void ButtonBack()
	{
		SceneMain.Instance.TheOptionsBehaviour.Activate(-1f);
	}

	public void ButtonRestorePurchases()
	{
		SceneMain.Instance.TheOptionsBehaviour.ButtonRestorePurchases();
	}
	
	public void ButtonMoreHelp()
	{
		Application.OpenURL("https://www.puzzle-help.example/help/");
	}


}
