/*
 * Drives the options panel: on show it copies the saved settings into the sliders, toggles,
 * language label and flag, then stacks the visible rows and sizes the scroll area, and on hide it
 * writes the toggles back into Globals.options and saves. Rows that do not apply to the platform
 * are destroyed in Awake or OnShow and their fields set to null, and later code checks those
 * fields before touching the rows. The volume sliders update settings live through handlers
 * attached in OnEnable. The panel also cycles the language, opens the consent, privacy, help and
 * credits screens, checks entered codes to unlock packs, and selects piece sets and backgrounds,
 * downloading a background first when it is not cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Ump.Api;

public class OptionsBehaviour : NorvitiaPanel
{
	/// <summary>
	/// Subtracted from the camera's screen height in OnShow to give the visible length of the
	/// options list.
	/// </summary>
	public const float LIST_OFFSET = 6f;
	
	/// <summary>
	/// Vertical spacing between option rows; OnShow places each active row this far below the
	/// previous one and sizes the scroll content from it.
	/// </summary>
	public const float ITEM_HEIGHT = 76f;
	
	public tk2dUIScrollbar ScollBarMusic;
	
	public tk2dUIScrollbar ScollBarSound;
	
	public tk2dTextMesh LabelButtonLanguage;
	
	public tk2dUIScrollbar Scrollbar;
	
	public tk2dUIScrollableArea ScrollableArea;
	
	public tk2dUIScrollableArea ScrollableAreaPieceSet;
	
	public tk2dUIScrollableArea ScrollableAreaBackground;
	
	public Transform TransformContents;
	
	/// <summary>
	/// Row for the fullscreen toggle; Awake destroys it and sets it to null outside standalone PC
	/// builds, so a null here means the row is absent.
	/// </summary>
	public GameObject GoItemFullscreen;
	
	public tk2dUIItem ItemCheckboxFullscreen;
	
	public BoxCollider ColliderCheckboxFullscreen;
	
	public tk2dUIToggleControl ToggleFullscreen;

	public GameObject GoItemRestorePurchases;

	/// <summary>
	/// Null after Awake when the social service reports no Game Center; OnShow, OnHide and
	/// UpdateUiElements test it before using ToggleGameCenter.
	/// </summary>
	public GameObject GoItemGameCenter;

	public tk2dUIItem ItemCheckboxGameCenter;
	
	public BoxCollider ColliderCheckboxGameCenter;
	
	public tk2dUIToggleControl ToggleGameCenter;

	/// <summary>
	/// Destroyed in Awake unless the UMP consent info says privacy options are required, and also
	/// in OnShow on Google Play with 200 or more free packs.
	/// </summary>
	public GameObject GoItemButtonConsent;

	public GameObject GoItemButtonMoreGames;

	public GameObject GoNorvitiaAccounts;
	
	public tk2dUIItem ItemCheckboxPuzzlePreview;
	
	public BoxCollider ColliderCheckboxPuzzlePreview;
	
	public tk2dUIToggleControl TogglePuzzlePreview;

	public tk2dUIItem ItemCheckboxPieceShadow;
	
	public BoxCollider ColliderCheckboxPieceShadow;
	
	public tk2dUIToggleControl TogglePieceShadow;

	public tk2dUIItem ItemCheckboxTime;
	
	public BoxCollider ColliderCheckboxTime;
	
	public tk2dUIToggleControl ToggleTime;

	public tk2dUIItem ItemCheckboxNotifications;
	
	public BoxCollider ColliderCheckboxNotifications;
	
	public tk2dUIToggleControl ToggleNotifications;

	public tk2dUIItem ItemCheckboxOrganizedScatter;
	
	public BoxCollider ColliderCheckboxOrganizedScatter;
	
	public tk2dUIToggleControl ToggleOrganizedScatter;

	public tk2dUIItem ItemCheckboxLargePuzzleArea;
	
	public BoxCollider ColliderCheckboxLargePuzzleArea;
	
	public tk2dUIToggleControl ToggleLargePuzzleArea;

	public tk2dUIItem ItemCheckboxFadeOutPiecesWhenCompleted;
	
	public BoxCollider ColliderCheckboxFadeOutPiecesWhenCompleted;
	
	public tk2dUIToggleControl ToggleFadeOutPiecesWhenCompleted;
	
	public List<BackgroundItem> ListBackgroundItems;
	
	public PieceSetItem CurrentPieceSetItem;

	public BackgroundItem CurrentBackgroundItem;
	
	/// <summary>
	/// Background waiting for the user's answer to the mobile-data download prompt;
	/// MessageBoxBackgroundReply starts loading it on confirm.
	/// </summary>
	public BackgroundItem AskBackgroundItem;
	
	/// <summary>
	/// Item most recently passed to StartLoadingBackground; SelectLoadedBackground makes this the
	/// current background when the texture arrives.
	/// </summary>
	public BackgroundItem DownloadingBackgroundItem;
	
	public ScrollHelperBehavior ScrollHelper;
	
	public tk2dBaseSprite SpriteFlag;

	/// <summary>
	/// True only while a download that showed a progress popup is pending, so
	/// SelectLoadedBackground knows to show the finished popup and clear it.
	/// </summary>
	private bool IsDownloadingBackground;

	/// <summary>
	/// Once the user confirms the language prompt, further taps on the language button change
	/// language straight away for the lifetime of this component.
	/// </summary>
	private bool askedChangeLanguage;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainOptions;
	}

	public override NorvitiaPanel.PANEL_TYPE GetPanelType()
	{
		return NorvitiaPanel.PANEL_TYPE.MAIN;
	}

	public override bool HasAds()
    {
		return false;
    }

    /// <summary>
    /// Runs before the first OnShow, so the rows removed here are already gone when OnShow lays out
    /// the list. Each removed row's field is set to null, which is the signal the rest of the class
    /// checks.
    /// </summary>
    private void Awake()
	{
		if (!Globals.IsStandalonePcBuild())
		{
            UnityEngine.Object.DestroyImmediate(GoItemFullscreen);
            GoItemFullscreen = null;
		}
		
		if (!KxGameSocial.Instance.HasGameCenter())
		{
			UnityEngine.Object.DestroyImmediate(GoItemGameCenter);
			GoItemGameCenter = null;
		}

		// The restore purchases row is kept only on iOS, Mac App Store and PC.
		if (NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.iOS && 
			NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.MacAppStore &&
			NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.PC)
		{
			UnityEngine.Object.DestroyImmediate(GoItemRestorePurchases);
			GoItemRestorePurchases = null;
		}

		// Any exception while reading the consent status is swallowed, and in that case the
		// consent button stays in the list.
		try
		{
            if (!Globals.CanShowPrivacyPolicyConsent() ||
                (Globals.CanShowPrivacyPolicyConsent() && 
                ConsentInformation.PrivacyOptionsRequirementStatus != PrivacyOptionsRequirementStatus.Required))
            {
                UnityEngine.Object.DestroyImmediate(GoItemButtonConsent);
                GoItemButtonConsent = null;
            }
        }
		catch (Exception)
		{
		}
    }

	/// <summary>
	/// Rows must be destroyed and toggles filled before the layout loop below, because the loop
	/// positions only the children that are still present and active.
	/// </summary>
	public override void OnShow()
	{
		SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(false);
		
		SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive(true);

		SceneMain.Instance.OnPanelBarBackClicked = null;

		// Clears the shared swipe list so no other scrollable area keeps receiving swipes while
		// this panel is up.
		tk2dUIScrollableArea.ActiveSwipeList = null;

        if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore &&
            GoItemButtonMoreGames != null)
        {
            UnityEngine.Object.DestroyImmediate(GoItemButtonMoreGames);
            GoItemButtonMoreGames = null;
        }

        // On Google Play with 200 or more free packs both the More Games and the consent rows are
        // removed; the null checks make this safe if Awake already destroyed them.
        if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay &&
            Globals.NumFreePacks >= 200)
        {
            if (GoItemButtonMoreGames != null)
            {
                UnityEngine.Object.DestroyImmediate(GoItemButtonMoreGames);
                GoItemButtonMoreGames = null;
            }

            if (GoItemButtonConsent != null)
            {
                UnityEngine.Object.DestroyImmediate(GoItemButtonConsent);
                GoItemButtonConsent = null;
            }
        }

        ScollBarMusic.Value = Globals.options.MusicVolume;
        
        ScollBarSound.Value = Globals.options.SoundVolume;

        LabelButtonLanguage.text = Globals.textManager.GetText("LANGUAGENAME", "");
		
		LabelButtonLanguage.Commit();

		// The flag sprite name is built from the stored language string, for example a language
		// string "en" gives "flag-en".
		SpriteFlag.SetSprite("flag-" + Globals.options.Language); 

        ToggleTime.IsOn = Globals.options.ShowTime;

        TogglePuzzlePreview.IsOn = Globals.options.PuzzlePreview;

		TogglePieceShadow.IsOn = Globals.options.PieceShadow;

		ToggleNotifications.IsOn = Globals.options.Notifications;

		ToggleOrganizedScatter.IsOn = Globals.options.OrganizedScatter;

		ToggleLargePuzzleArea.IsOn = Globals.options.LargePuzzleArea;

		ToggleFadeOutPiecesWhenCompleted.IsOn = Globals.options.FadeOutPiecesWhenCompleted;

		if (GoItemFullscreen!=null)
		{
			ToggleFullscreen.IsOn = Screen.fullScreen;
		}
		
		if (GoItemGameCenter!=null)
		{
			ToggleGameCenter.IsOn = Globals.options.UseGameSocial;
		}
		
        GoNorvitiaAccounts.SetActive(OnlineOptions.krxaccenabled == 1);

        // Runs once now and again after 0.25 seconds through Invoke, so the checkbox colliders are
        // resized again after the first frame has laid out the labels.
        UpdateUiElements();

        Invoke("UpdateUiElements", 0.25f);

        float yPos = 0f;

		int activeItemCount = 0;

		List<Transform> items = new List<Transform>();

		foreach (Transform child in TransformContents)
		{
			if (child != null)
			{
				items.Add(child);
			}
		}

		// Sorting by GameObject name makes the row order depend on the children's names, not on
		// their order in the hierarchy.
		items.Sort((x, y) => x.name.CompareTo(y.name));

        for (int i = 0; i < items.Count; ++i)
		{
			Transform item = items[i];

			// Inactive rows get no slot, so hidden rows leave no gap. With 12 active rows they sit
			// at y = 0, -76, ..., -836.
			if (item != null && item.gameObject.activeSelf)
			{
				item.localPosition = new Vector3(0f, yPos, 0f);

                yPos -= OptionsBehaviour.ITEM_HEIGHT;
 
				activeItemCount ++;
            }
		}

		float extraPadding = 0f;

        // Content length is 76 per active row plus 10, so 12 rows give 922.
        ScrollableArea.ContentLength = (ITEM_HEIGHT * activeItemCount) + 10f + extraPadding;
		
		ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height - LIST_OFFSET;
		
		// The mouse wheel step is 35 units of the content length as a fraction; with 922 that is
		// about 0.038 of the scroll range per step.
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 35f/ScrollableArea.ContentLength;
		
		ScrollHelper.FadeInScrollbar(1.5f);
	}

	/// <summary>
	/// Copies every toggle into Globals.options before the save, so the save includes changes made
	/// since the panel was shown. The Game Center setting is written only when its row exists.
	/// </summary>
	public override void OnHide()
	{
		Globals.options.ShowTime =				ToggleTime.IsOn;

        Globals.options.PuzzlePreview =			TogglePuzzlePreview.IsOn;

		Globals.options.PieceShadow =			TogglePieceShadow.IsOn;

		Globals.options.Notifications =			ToggleNotifications.IsOn;

        Globals.options.OrganizedScatter =		ToggleOrganizedScatter.IsOn;

        Globals.options.LargePuzzleArea =		ToggleLargePuzzleArea.IsOn;

		Globals.options.FadeOutPiecesWhenCompleted =		ToggleFadeOutPiecesWhenCompleted.IsOn;

		if (GoItemGameCenter!=null)
		{
			Globals.options.UseGameSocial =		ToggleGameCenter.IsOn;
		}

        Globals.saveManager.Save(true, true);

        SceneMain.Instance.TextTime.gameObject.SetActive(Globals.options.ShowTime);

		// Both puzzle aids are switched off on leaving the panel regardless of the saved settings.
		SceneMain.Instance.ThePuzzle.SetPieceShadowState(false);
		
		SceneMain.Instance.ThePuzzle.SetPuzzlePreviewState(false);

		SceneMain.Instance.TheGameMenuBehaviour.CheckActiveButton(SceneMain.Instance.TheGameMenuBehaviour.SpriteButtonOptions, this);
	}

	/// <summary>
	/// Handlers are attached on enable and removed on disable as a pair, so enabling the panel
	/// again does not add a second handler to each slider.
	/// </summary>
	private void OnEnable()
	{
		ScollBarMusic.OnScroll += MusicOnScroll;
		
		ScollBarSound.OnScroll += SoundOnScroll;
	}

	private void OnDisable()
	{
		ScollBarMusic.OnScroll -= MusicOnScroll;
		
		ScollBarSound.OnScroll -= SoundOnScroll;
	}

	private void OnScroll()
	{
		ScrollHelper.FadeInScrollbar(1.5f);
	}

	/// <summary>
	/// Saves the setting immediately, and when a puzzle is being played and no shadow has been
	/// created yet, activates the puzzle object if needed and creates the shadow now.
	/// </summary>
	private void OnTogglePieceShadow()
	{
		Globals.options.PieceShadow = TogglePieceShadow.IsOn;
		
		// Show?
		if (SceneMain.Instance.ThePuzzle.PuzzleState == Puzzle.PUZZLE_STATE.PLAYING && !SceneMain.Instance.ThePuzzle.createdShadow)
		{
			if (!SceneMain.Instance.ThePuzzle.gameObject.activeInHierarchy)
			{
				SceneMain.Instance.ThePuzzle.gameObject.SetActive(true);
			}
			
			SceneMain.Instance.ThePuzzle.CreatePieceShadow();
		}

		ClickedCheckbox();
    }

	/// <summary>
	/// Resizes each checkbox's touch area after FixColliderBounds: 70 units are added to the width
	/// it leaves, and height and depth are set to 75 and 0.02. The fullscreen and Game Center rows
	/// are skipped when Awake removed them.
	/// </summary>
	private void UpdateUiElements()
	{
        float width = 70f;

        float height = 75f;

        float depth = 0.02f;

        if (GoItemFullscreen!=null)
		{
			Globals.FixColliderBounds(ItemCheckboxFullscreen);

			ColliderCheckboxFullscreen.size = new Vector3(ColliderCheckboxFullscreen.size.x + width, height, depth);
		}

		if (GoItemGameCenter!=null)
		{
			Globals.FixColliderBounds(ItemCheckboxGameCenter);

            ColliderCheckboxGameCenter.size = new Vector3(ColliderCheckboxGameCenter.size.x + width, height, depth);
        }

        Globals.FixColliderBounds(ItemCheckboxPuzzlePreview);

        ColliderCheckboxPuzzlePreview.size = new Vector3(ColliderCheckboxPuzzlePreview.size.x + width, height, depth);

        Globals.FixColliderBounds(ItemCheckboxPieceShadow);

        ColliderCheckboxPieceShadow.size = new Vector3(ColliderCheckboxPieceShadow.size.x + width, height, depth);

        Globals.FixColliderBounds(ItemCheckboxTime);

        ColliderCheckboxTime.size = new Vector3(ColliderCheckboxTime.size.x + width, height, depth);

        Globals.FixColliderBounds(ItemCheckboxNotifications);

        ColliderCheckboxNotifications.size = new Vector3(ColliderCheckboxNotifications.size.x + width, height, depth);

        Globals.FixColliderBounds(ItemCheckboxOrganizedScatter);

        ColliderCheckboxOrganizedScatter.size = new Vector3(ColliderCheckboxOrganizedScatter.size.x + width, height, depth);

        Globals.FixColliderBounds(ItemCheckboxLargePuzzleArea);

        ColliderCheckboxLargePuzzleArea.size = new Vector3(ColliderCheckboxLargePuzzleArea.size.x + width, height, depth);

        Globals.FixColliderBounds(ItemCheckboxFadeOutPiecesWhenCompleted);

        ColliderCheckboxFadeOutPiecesWhenCompleted.size = new Vector3(ColliderCheckboxFadeOutPiecesWhenCompleted.size.x + width, height, depth);
    }

	/// <summary>
	/// Slider values below 0.05 are stored as silence, for example 0.03 becomes 0 while 0.05 stays
	/// 0.05; the music player then rereads the stored volume.
	/// </summary>
	private void MusicOnScroll(tk2dUIScrollbar scrollbar)
	{
		Globals.options.MusicVolume = ((scrollbar.Value >= 0.05F) ? scrollbar.Value : 0F);
		
		SceneMain.Instance.TheMusicPlayer.UpdateVolume();
	}

	/// <summary>
	/// Same 0.05 cutoff as the music slider, but the stored value is pushed straight onto the UI
	/// audio source.
	/// </summary>
	private void SoundOnScroll(tk2dUIScrollbar scrollbar)
	{
		Globals.options.SoundVolume = ((scrollbar.Value >= 0.05F) ? scrollbar.Value : 0F);
 
        tk2dUIAudioManager.Instance.audioSrc.volume = Globals.options.SoundVolume;
	}

	public void ClickedCheckbox()
	{
		SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundPlacedPiece, false);
	}

	/// <summary>
	/// Flips fullscreen, then resizes the colliders again after 3 seconds, giving the window change
	/// time to settle before the labels are measured.
	/// </summary>
	public void CheckedFullscreen()
	{
		ClickedCheckbox();

		Screen.fullScreen = !Screen.fullScreen;
   
		Invoke("UpdateUiElements", 3F);
	}

	public void CheckedPuzzleArea()
	{
		ClickedCheckbox();

		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, "Start a new puzzle to see puzzle area size changes.", Globals.textManager.GetText("OK", ""));
	}

	/// <summary>
	/// The first tap asks for confirmation and MessageBoxChangeLanguageReply does the change; after
	/// one confirmation later taps skip the prompt.
	/// </summary>
	public void ButtonLanguage()
	{
		if (!askedChangeLanguage)
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("CHANGE LANGUAGE", ""), Globals.textManager.GetText("Yes", ""), Globals.textManager.GetText("No", ""), "", MessageBoxChangeLanguageReply);
		}
		else
        {
            ChangeLanguage();
        }
	}

	public void MessageBoxChangeLanguageReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			askedChangeLanguage = true;

			ChangeLanguage();
			
		}
	}

	/// <summary>
	/// Moves to the next language in a fixed cycle: Danish, Dutch, English, Finnish, French,
	/// German, Italian, Norwegian, Brazilian Portuguese, Russian, American Spanish, Swedish, then
	/// back to Danish. A current language outside this list switches to English, because the switch
	/// default leaves the initial value in place.
	/// </summary>
	public void ChangeLanguage()
	{
        Globals.GAME_LANGUAGE_TYPE newGameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;

        switch (Globals.gameLanguage)
        {
            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DANISH:
                newGameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DUTCH;
                break;

            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DUTCH:
                newGameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
                break;

            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH:
                newGameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH;
                break;

            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH:
                newGameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH;
                break;

            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH:
                newGameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN;
                break;

            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN:
                newGameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN;
                break;

            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN:
                newGameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN;
                break;

            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN:
                newGameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE;
                break;

            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE:
                newGameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_RUSSIAN;
                break;

            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_RUSSIAN:
                newGameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH;
                break;

            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH:
                newGameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH;
                break;

            case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH:
                newGameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DANISH;
                break;

            default:
                // do nothing
                break;
        }

        // Apply
        Globals.gameLanguage = newGameLanguage;

		// The option string is derived from the new Globals.gameLanguage, so the enum must be
		// assigned first; UpdateLanguage then reloads the texts.
		Globals.options.Language = Globals.GetLanguageString();

		SpriteFlag.SetSprite("flag-" + Globals.options.Language);
		
		UpdateLanguage();
	}

	/// <summary>
	/// The order matters: the game language is set and the text table refreshed before any label
	/// reads its text, and the window resize and collider update come last so they measure the new
	/// strings.
	/// </summary>
	public void UpdateLanguage()
	{
		Globals.SetGameLanguage();
		
		Globals.textManager.Refresh();

        Globals.ReplacePcBuildText();

        LabelButtonLanguage.text = Globals.textManager.GetText("LANGUAGENAME", "");
		
		LabelButtonLanguage.Commit();

        Globals.UpdateAllLocalizedText();

		SceneMain.Instance.ResizedWindow();

		UpdateUiElements();
	}

	/// <summary>
	/// The analytics event is logged as soon as the form is requested, not when it closes; a
	/// display error is only logged and does not stop the event.
	/// </summary>
	public void ButtonConsent()
	{
		ConsentForm.ShowPrivacyOptionsForm((FormError showError) =>
		{
			if (showError != null)
			{
				Globals.Log("Error showing privacy options form with error: " + showError.Message);
			}
		});

        SceneMain.Instance.AnalyticsLogEvent("Tapped Options", "Show Consent");
    }

    public void ButtonPrivacyPolicy()
    {
		Application.OpenURL(Globals.URL_PRIVACY);

        SceneMain.Instance.AnalyticsLogEvent("Tapped Options", "Privacy Policy");
    }

    private void ButtonCredits()
    {
        SceneMain.Instance.TheCreditsBehaviour.Activate(-1f);
    }

    private void ButtonHelp()
    {
        SceneMain.Instance.TheHelpBehaviour.Activate(-1f);
    }

    private void ButtonMoreGames()
    {
        // show the website on Google Play Store requirements with 200+ FREE packs.
        if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay &&
           Globals.NumFreePacks >= 200)
        {
            Application.OpenURL("https://www.puzzlestudio.example/");
        }
        else
        {
            SceneMain.Instance.TheShareListBehaviour.Activate(-1f);
        }
    }

    /// <summary>
    /// Only asks for confirmation; the puzzles are cleared and saved in
    /// MessageBoxResetPuzzlesReply.
    /// </summary>
    private void ButtonResetPuzzles()
	{
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("RESET PUZZLES MESSAGE", ""), Globals.textManager.GetText("Yes", ""), Globals.textManager.GetText("No", ""), "", MessageBoxResetPuzzlesReply);
	}

	/// <summary>
	/// Starts a download for every pack group marked as shown, each with the same completion
	/// callback. The progress popup appears even when no group is shown.
	/// </summary>
	private void ButtonDownloadPuzzles()
	{
		foreach (PackDataGroup group in SceneMain.Instance.ThePacksBehaviour.ListAvailablePackData)
		{
			if (group != null)
			{
				if (group.IsShown == true)
				{
					SceneMain.Instance.TheAutoDownloadManager.DownloadAllItems(group, false, OnCompletedDownloadPuzzles);
                }
            }
		}

        SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("MESSAGE DOWNLOADING PACK", ""), "progress", true, false, null, 3f);
    }

	public void ButtonNorvitiaSaveAccount()
	{
		if (Globals.norvitiaAccountsBehavior != null)
		{
            Globals.norvitiaAccountsBehavior.Activate(-1f);
        }
    }

    // Download items complete!
    private void OnCompletedDownloadPuzzles()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

	public void MessageBoxResetPuzzlesReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			SceneMain.Instance.ThePacksBehaviour.ClearPuzzles();
			
			Globals.saveManager.Save(true, true);
        }
		
	}

	/// <summary>
	/// Opens a text-entry box; the typed code is checked in skrivInnTallDesktop when the user
	/// confirms.
	/// </summary>
	public void ButtonRestorePurchases()
	{
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.TEXT, Globals.textManager.GetText("ENTER CODE", ""), Globals.textManager.GetText("OK", ""), Globals.textManager.GetText("Cancel", ""), "", skrivInnTallDesktop);
	}

	private void skrivInnTallDesktop(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			// Lowercases the input and removes all spaces before checking. The second check is
			// tried first and the first check only when the second fails.
			String pustretTall = SceneMain.Instance.TheMessageBoxBehaviour.TextInput.Text.ToLower().Replace(" ", "").Trim();
			
			if (SjekkTekstenV2(pustretTall) == true)
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("THANKS FOR YOUR PURCHASE", ""), Globals.textManager.GetText("OK", ""));
                // Clearing the current pack group and item before opening the puzzles screen makes
                // the pack list start from the top. ButtonPuzzles is called a second time only
                // when the first call leaves the packs panel inactive.
                SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = null;
                SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = null;
                SceneMain.Instance.TheGameMenuBehaviour.ButtonPuzzles();
                if (!SceneMain.Instance.ThePacksBehaviour.IsActive)
                {
                    SceneMain.Instance.TheGameMenuBehaviour.ButtonPuzzles();
                }
            }
			else if (SjekkTekstenV1(pustretTall) == true)
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("THANKS FOR YOUR PURCHASE", ""), Globals.textManager.GetText("OK", ""));
                SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = null;
                SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = null;
                SceneMain.Instance.TheGameMenuBehaviour.ButtonPuzzles();   
                if (!SceneMain.Instance.ThePacksBehaviour.IsActive)
                {
                    SceneMain.Instance.TheGameMenuBehaviour.ButtonPuzzles();
                }
			}
			else 
            { 
                SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("PROMO CODE INVALID", ""), Globals.textManager.GetText("OK", "")); 
            }
        }
	}
	
	
	/// <summary>
	/// Reads letters as a base-26 number with A as 1 and subtracts one at the end, so "A" gives 0,
	/// "B" gives 1 and "AA" gives 26. Characters outside A to Z are not rejected; each just adds
	/// its character code minus 64.
	/// </summary>
	private int alpha2num(string str)
	{
		String s = str.ToUpper();
		int n = s.Length;
		int i, rtn = 0;
		for(i=0;i<n;i++)
		{
			rtn = rtn * 26 + s[i]-64;
		}
		return rtn-1;

	}
	
	/// <summary>
	/// The reverse of alpha2num for non-negative values: 0 gives "A", 25 gives "Z", 26 gives "AA".
	/// A negative n returns an empty string.
	/// </summary>
	private string num2alpha(long n)
	{
		string s = "";
		
		for(long i = n;i>=0;i= i / 26 - 1)
		{
			 s = (char) (i % 26+65) + s;
		}
		return s;
	}
		
	
	/// <summary>
	/// Tests bit n of value, for example value 5 and n 2 give true and n 1 gives false.
	/// </summary>
	private bool checkBit(int value, int n)
	{
		return (value & (1 << n)) != 0;	
	}
	
	
	/// <summary>
	/// Checks a code made of three dash-separated letter groups followed by a four-letter check
	/// value, then unlocks packs from three fixed tables of 20 names each.
	/// </summary>
	private bool SjekkTekstenV1(string tekst)
	{
		string[] itemsFirst =  new string[] {"adventure" , "africa"   , "alaska"    , "ancient"    , "animals" , "antiquities" , "asia"    , "australia" , "autumn" , "beaches" , "birds" , "canada" , "castles" , "cathedrals"   , "cats" , "christmas" , "colors" , "colors2" , "cuteanimals" , "dogs" };
		string[] itemsMiddle = new string[] {"easter" , "england", "famouspaintings", "farming" , "flowers" , "france"     , "fruit" , "germany" , "greece" , "halloween", "horses", "iceland", "italy" , "kids"      , "kids2", "majestic" , "music" , "paintings", "pets"       , "powernature" }; 
		string[] itemsLast =   new string[] {"premium", "russia", "safari"          , "sailing"    , "sealife" , "space"       , "spain" , "sports"  , "spring" , "summer" , "sweets", "technology", "trains" , "tropical"    , "usanorth"   , "usasouth"  , "vintage" , "winter" , "worldheritagesites" , "worldwonders" }; 

        CRC32 crc32 = new CRC32();
		string hex;
		String upperTekst = tekst.ToUpper().Trim();
		
		// At least nine characters are needed: four for the check value and at least five for the
		// rest.
		if (upperTekst.Length < 9)
		{
			return false;	
		}
		
		string inputHash = upperTekst.Substring(upperTekst.Length - 4);
			
		upperTekst = upperTekst.Substring(0, upperTekst.Length - 4);
		
		// 18278 is the smallest value that num2alpha turns into four letters ("AAAA"), so raising
		// smaller checksums to it makes the four-character Substring below always valid.
		long crc32Got = (long) crc32.GetCrc32(upperTekst);
		
		if (crc32Got < 18278)
			crc32Got = 18278;
		
		hex = num2alpha(crc32Got);
				
		hex = hex.Substring(0,4);
			
		string[] items = upperTekst.Split('-');
		
		// GetUpperBound(0) >= 2 means the text before the check value split into at least three
		// parts; extra parts are ignored.
		if(items.GetUpperBound (0) >= 2)
		{
			if (hex.ToUpper() != inputHash.ToUpper())
			{
				return false;
			}

            // Each letter group decodes to a bitmask, and bits 0 to 19 select names in the
            // matching table, for example bits 0 and 2 of the first group select the first and
            // third names.
            int first = alpha2num(items[0]);
            int middle = alpha2num(items[1]);
            int last = alpha2num(items[2]);

            for (int i = 0; i < 20; i++)
			{
				if (checkBit(first,i) == true)
				{
					PackDataGroup packDataGroup = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList(itemsFirst[i].ToLower());
					
					if (packDataGroup != null)
					{
						// Packs whose names are not found are skipped silently.
						SceneMain.Instance.TheBuyBehaviour.PurchasedPack(packDataGroup, false, true);
					}
				}
			}

			for (int i = 0; i < 20; i++)
			{
				if (checkBit(middle,i) == true)
				{
					PackDataGroup packDataGroup = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList(itemsMiddle[i].ToLower());
					
					if (packDataGroup != null)
					{
						SceneMain.Instance.TheBuyBehaviour.PurchasedPack(packDataGroup, false, true);
					}
				}
			}

			for (int i = 0; i < 20; i++)
			{
				if (checkBit(last,i) == true)
				{
					PackDataGroup packDataGroup = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList(itemsLast[i].ToLower());
					
					if (packDataGroup != null)
					{
						SceneMain.Instance.TheBuyBehaviour.PurchasedPack(packDataGroup, false, true);
					}
				}
			}
			
			// Returns true whenever the check value matches, even if no listed pack was found or
			// unlocked.
			return true;
		}
		
		return false;
	}

	private bool SjekkTekstenV2(string tekst)
	{
		return SceneMain.Instance.TheCreditsBehaviour.SjekkTallet2(tekst.Trim(), false);
    }

	/// <summary>
	/// Tapping the already selected set does nothing. Otherwise the old selection mark is hidden,
	/// the new one shown, and the choice is written to the options.
	/// </summary>
	public void SelectedPieceSet(PieceSetItem pieceSet)
	{
		if (CurrentPieceSetItem == pieceSet)
        {
            return;
        }
        
        if (CurrentPieceSetItem != null)
        {
            CurrentPieceSetItem.SpriteSelected.gameObject.SetActive(false);
        }

        CurrentPieceSetItem = pieceSet;
        CurrentPieceSetItem.SpriteSelected.gameObject.SetActive(true);
		
        Globals.options.PieceSet = pieceSet.PieceSet;
    }
	
	/// <summary>
	/// On confirm opens the shop and shows the list for the pack group found under "premium", with
	/// the pack list's scroll position reset to the top.
	/// </summary>
	public void MessageBoxBackgroundPremiumReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			SceneMain.Instance.TheGameMenuBehaviour.ButtonShop();
			
			SceneMain.Instance.ThePacksBehaviour.lastScrollPosition = 0f;
			
			SceneMain.Instance.ThePacksBehaviour.ShowList(SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList("premium"));
		}
	}

	/// <summary>
	/// Confirmation from the mobile-data prompt: starts loading the item held in AskBackgroundItem
	/// with a progress popup and closes the game menu.
	/// </summary>
	public void MessageBoxBackgroundReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			IsDownloadingBackground = true;
			
			SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("background downloading", ""), "progress", true, true, null, 3f);
			
			StartLoadingBackground(AskBackgroundItem);
			
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
		}
	}

	/// <summary>
	/// Choosing the current background just closes the menu. A downloadable background that is not
	/// cached is handled by connection type: no connection shows a message, a local network
	/// download starts at once, and a mobile-data connection asks first. A cached or built-in
	/// background loads directly without a popup.
	/// </summary>
	public void SelectedBackground(BackgroundItem background)
	{
		if (CurrentBackgroundItem == background)
		{
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();

			return;
		}
		
		if (background.IsDownloadable == true && background.IsFileCached() == false)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("background no internet", ""), Globals.textManager.GetText("OK", ""));
			}
			else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
			{
				IsDownloadingBackground = true;
				
				SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("background downloading", ""), "progress", true, false, null, 3f);
    
                StartLoadingBackground(background);
				
				SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
            }
			else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
			{
				AskBackgroundItem = background;
				
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("background ask download", ""), Globals.textManager.GetText("Yes", ""), Globals.textManager.GetText("No", ""), "", MessageBoxBackgroundReply);
			}
		}
		else
		{
			StartLoadingBackground(background);
		}
	}

	/// <summary>
	/// Records the item before asking the download manager, because SelectLoadedBackground reads
	/// DownloadingBackgroundItem to know which item the texture belongs to.
	/// </summary>
	public void StartLoadingBackground(BackgroundItem background)
	{
		DownloadingBackgroundItem = background;
		
		SceneMain.Instance.TheBackgroundDownloadManager.DownloadBackground(background);
	}

	/// <summary>
	/// Takes the item from DownloadingBackgroundItem, so StartLoadingBackground must have run
	/// first. It then moves the selection mark, stores the choice, and puts the texture on the
	/// first material of the background.
	/// </summary>
	public void SelectLoadedBackground(Texture2D t)
	{
		if (IsDownloadingBackground == true)
		{
			IsDownloadingBackground = false;
			
			SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("background finished", ""), "check", false, false, null, 3f);
        }
	
		if (CurrentBackgroundItem != null)
		{
			CurrentBackgroundItem.SpriteSelected.gameObject.SetActive(false);
        }
		
		CurrentBackgroundItem = DownloadingBackgroundItem;
		
		CurrentBackgroundItem.SpriteSelected.gameObject.SetActive(true);

		Globals.options.Background = CurrentBackgroundItem.Background;
		
		SceneMain.Instance.ScDataBackground.inst.materialInsts[0].mainTexture = t;

		// When the back bar is showing, its registered back action runs so the screen returns from
		// wherever it was.
		if (SceneMain.Instance.TransformPanelBarBackMenu.gameObject.activeSelf)
		{
			if (SceneMain.Instance.OnPanelBarBackClicked != null)
			{
				SceneMain.Instance.OnPanelBarBackClicked();
			}
		}

		if (SceneMain.Instance.TheGameMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING)
		{
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
        }
	}

	/// <summary>
	/// Linear search that ignores case and returns the first background whose name matches, or null
	/// when none does.
	/// </summary>
	public BackgroundItem FindBackgroundItem(string background)
	{
		for(int i = 0; i < ListBackgroundItems.Count; i ++)
		{
			BackgroundItem backgroundItem = ListBackgroundItems[i];
			
			if (backgroundItem.Background.ToLower() == background.ToLower())
			{
				return backgroundItem;
			}
		}
		
		return null;
	}
}
