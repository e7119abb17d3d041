using UnityEngine;

/// <summary>
/// The panel of the maker's account service (an outside server at OnlineOptions.krxaccaddress,
/// not rebuilt): sign-in and the account's copy of the save. It stands on an active object of
/// SceneMain's scene and registers itself in Globals on Awake. Sign-in is that server's: its
/// stand-in here refuses, so hasAccount stays false and the message box says so. The account's
/// save is not rebuilt (see NorvitiaSave).
/// </summary>
public class NorvitiaAccountsBehavior : NorvitiaPanel
{
	public bool hasAccount = false;
	public System.Action<bool> CallbackGameplayHasBeenFetched;
	public System.Action CallbackBeforeGameplayHasBeenFetched;

	private void Awake()
	{
		Globals.norvitiaAccountsBehavior = this;
	}

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainNorvitiaAccounts;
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
	}

	public void ButtonBack()
	{
		SceneMain.Instance.TheOptionsBehaviour.Activate(-1f);
	}

	public void ButtonSignIn()
	{
		hasAccount = false;
		// The service's messages have no text of their own in the language files.
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, "Signing in failed. Please try again later.", Globals.textManager.GetText("OK", ""));
	}

	public void ServerGetSave()
	{
		if (hasAccount && CallbackBeforeGameplayHasBeenFetched != null)
		{
			CallbackBeforeGameplayHasBeenFetched();
		}
		if (CallbackGameplayHasBeenFetched != null)
		{
			CallbackGameplayHasBeenFetched(hasAccount);
		}
	}
}
