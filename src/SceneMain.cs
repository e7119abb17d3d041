	/*
	 * Acts as the central controller of the main scene, holding inspector links to every panel,
	 * menu and service and exposing itself through a lazily found static Instance. Start loads or
	 * reuses the save, builds the packs, applies options and starts the tutorial on first launch,
	 * then the LateStart coroutine repositions panels and either resumes the puzzle left in
	 * progress or opens the startup screen. Each frame, Update handles the back, menu and space
	 * keys and watches window size and fullscreen changes; a change runs ResizedWindow, which
	 * restarts LateStart and pulls stray pieces back on screen. The static hide positions are
	 * shared with other panels and are recomputed by SetupPositions whenever the screen extents
	 * may have changed. Progress is saved on pause and on quit.
	 */
	using System;
	using System.Collections;
	using System.Collections.Generic;	
	using UnityEngine;	
	using KxTween;
	using System.Collections.Concurrent;
	using System.Linq;
	using GoogleMobileAds.Ump.Api;

	public class SceneMain : MonoBehaviour
	{	
		public const float BAR_MENU_WIDTH = 210;
		
		// Swipe in positions
		public static Vector3 UNDO_LIST_HIDDEN = new Vector3(0, -60, 0);
		/// <summary>
		/// This class never writes the SHOW positions, so they stay at the origin. SetupPositions
		/// overwrites most HIDE positions from the camera extents at startup and after every
		/// resize.
		/// </summary>
		public static Vector3 POSITION_EXTRA_BAR_PANEL_SHOW = new Vector3(0, 0, 0);
		public static Vector3 POSITION_EXTRA_BAR_PANEL_HIDE = new Vector3(0, 0, 0);
		public static Vector3 POSITION_BAR_PANEL_SHOW = new Vector3(0, 0, 0);
		public static Vector3 POSITION_BAR_PANEL_HIDE = new Vector3(0, 0, 0);
		public static Vector3 POSITION_MAIN_PANEL_SHOW = new Vector3(0, 0, 0);
		public static Vector3 POSITION_MAIN_PANEL_HIDE = new Vector3(0, 0, 0);
		public static Vector3 POSITION_BOTTOM_PANEL_HIDE = new Vector3(0, 0, 0);
		public static Vector3 POSITION_BOTTOM_SMALL_PANEL_HIDE = new Vector3(0, 0, 0);
		public static Vector3 POSITION_TOP_SMALL_PANEL_HIDE = new Vector3(0, 0, 0);
		public static Vector3 POSITION_COMPLETELY_HIDDEN = new Vector3(0, 5000, 0);
		
		/// <summary>
		/// Start replaces these with the camera's pixel size before the first Update, so
		/// UpdateResize compares against real values rather than -1.
		/// </summary>
		private float CurrentWindowWidth = -1;
		private float CurrentWindowHeight = -1;
		
		public GameObject PrefabSceneLoad;
		public GameObject PrefabPackDownloadManager;
		public GameObject PrefabAutoDownloadManager;
		public Camera CameraGame = null;
		public tk2dCamera tk2dCameraGame = null;

		public GoalList TheGoalList = null;
		public OptionsBehaviour TheOptionsBehaviour = null;
		public CreditsBehaviour TheCreditsBehaviour = null;
		public GameMenuBehaviour TheGameMenuBehaviour = null;
		public PuzzleMenuBehaviour ThePuzzleMenuBehaviour = null;
		public FinishedMenuBehaviour TheFinishedMenuBehaviour = null;
		public MessageBoxBehaviour TheMessageBoxBehaviour = null;
		public HelpBehaviour TheHelpBehaviour = null;
		public PopupMessageBehaviour ThePopupMessageBehaviour = null;
		public PopupProgressBehaviour ThePopupProgressBehaviour = null;
		public PacksBehaviour ThePacksBehaviour = null;
		public StarsBehaviour TheStarsBehaviour = null;
		public LoadingGameBehaviour TheLoadingGameBehaviour = null;
		public NorvitiaAdInterstitial TheNorvitiaAdInterstitial = null;
		public NorvitiaAdBanner TheNorvitiaAdBanner = null;
		public ShareListBehaviour TheShareListBehaviour = null;
		public AutoDownloadManager TheAutoDownloadManager = null;
		public BackgroundDownloadManager TheBackgroundDownloadManager = null;
		public NorvitiaImagePicker TheNorvitiaImagePicker = null;
		public BuyBehaviour TheBuyBehaviour = null;

        public StartupBehaviour TheStartupBehaviour = null;
        public DragRecognizer FingerGesturesDragRecognizer = null;
				
		public tk2dFontData FontNormal = null;
		public tk2dFontData FontNormal26 = null;
		public Puzzle ThePuzzle = null;
		public tk2dSpriteCollectionData ScDataBackground = null;
		public Tutorial TheTutorial = null;
		public SoundCore TheSoundCore = null;
		public MusicPlayer TheMusicPlayer = null;
		
		// Panels
		public GameObject GoUiBackground = null;
		public Transform TransformPanelMainPacks = null;
		public Transform TransformPanelMainOptions = null;
		public Transform TransformPanelMainGoals = null;
		public Transform TransformPanelMainCredits = null;
		public Transform TransformPanelMainHelp = null;
		public Transform TransformPanelMainLoadingGame = null;
		public Transform TransformPanelMainShare = null;
		public Transform TransformPanelMainStartup = null;
		public Transform TransformPanelMainNorvitiaAccounts = null;
		public Transform TransformPanelBarGameMenu = null;
		public Transform TransformPanelBarBackMenu = null;
		public Transform TransformPanelBarPuzzleMenu = null;
		public Transform TransformPanelBarFinishedMenu = null;
		public Transform TransformPanelFps = null;
		public Transform TransformPanelMessageBox = null;
		public Transform TransformPanelPopupMessage = null;
		public Transform TransformPanelPopupProgress = null;
		public Transform TransformPanelAutoProgress = null;
		public Transform TransformPanelStars = null;
		public Transform TransformPanelNorvitiaAdBanner = null;
		public Transform TransformPanelNorvitiaAdInterstitial = null;
		public tk2dSprite SpriteBackground = null;
		public tk2dSprite SpriteUiBackground = null;
		public tk2dSprite SpriteLoadingBackground = null;
		public tk2dSlicedSprite SpriteOverlayBlackBackground = null;
		public tk2dSlicedSprite SpriteOverlayBlackBackgroundGame = null;
		public GameObject GoButtonMenu = null;
		public GameObject GoButtonPuzzleMenu = null;
		public GameObject GoTutorialPuzzleMenu = null;
		public tk2dSpriteCollectionData SpriteCollectionMain = null;
		public tk2dTextMesh TextTime = null;
		public tk2dTextMesh TextTimeShadow = null;
		public BoxCollider ColliderButtonMenu = null;
		public BoxCollider ColliderButtonPuzzleMenu = null;
		
		// Static instance
		private static SceneMain s_Instance = null;

		public Action OnPanelBarBackClicked = null;

		private bool showUpdateMessage = false;

		public NorvitiaPanel CurrentBarPanel = null;
		public NorvitiaPanel CurrentExtraBarPanel = null;
		public NorvitiaPanel CurrentMainPanel = null;

		
		/// <summary>
		/// Searches the scene only while no instance is cached; if none is found it returns null
		/// and searches again on the next call.
		/// </summary>
		public static SceneMain Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = (SceneMain)FindObjectOfType(typeof(SceneMain));					
				}
				
				return s_Instance;
			}
		}	
		
		KxTween.Tween TweenFadeoutBlack = null;
		
		
		/// <summary>
		/// Pausing saves the game; resuming refreshes the account save and the feed and hides the
		/// black overlay.
		/// </summary>
		private void OnApplicationPause(bool paused)
		{			
			if (paused)
			{
				// Save when app is paused
				if (Time.time > 5 && Globals.saveManager != null)
				{
					Globals.saveManager.Save(false, true);
				}
			}
			else
			{
				if (Globals.norvitiaAccountsBehavior != null)
				{
					if (Globals.norvitiaAccountsBehavior.hasAccount)
					{
						Globals.norvitiaAccountsBehavior.ServerGetSave();
					}
				}

				NorvitiaNetwork.Instance.CheckFeed(true);
				
				// Resuming hides the overlay at once, so a running fade or a MakeScreenBlack call
				// is cut short.
				SpriteOverlayBlackBackground.gameObject.SetActive(false);				

				CheckAppShortcutTapiOS();
			}
		}
		
		
		private void OnApplicationQuit()
		{
			if (Globals.saveManager != null)
			{
				// Save options
				Globals.saveManager.Save(false, true);
			}
		}
		

		/// <summary>
		/// Counts distinct play days: a second call on the same day finds LastPlayedDate already
		/// equal to today and leaves DaysPlayed unchanged.
		/// </summary>
		private void LogDayManager()
		{
			if (Globals.options.LastPlayedDate < Globals.GetTodaysDateAsInt())
			{
				Globals.options.LastPlayedDate = Globals.GetTodaysDateAsInt();

				Globals.options.DaysPlayed++;				
			}
		}
		
		
		/// <summary>
		/// Only the first resolution override is consulted, and any auto scale mode other than the
		/// three handled here leaves the background scale unchanged. The computed scale is copied
		/// to the UI and loading backgrounds so all three match.
		/// </summary>
		public void SetBackgroundScale()
		{		
			if (tk2dCameraGame.resolutionOverride[0].autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.None)
			{
				// Scales so that the sprite height fills the screen; for example, an extent of 768
				// over a sprite height of 512 gives 1.5.
				float needScale = tk2dCameraGame.ScreenExtents.height / SpriteBackground.CurrentSprite.GetBounds().size.y;				
				SpriteBackground.scale = new Vector3(needScale, needScale, needScale);
				SpriteUiBackground.scale = SpriteBackground.scale;
				SpriteLoadingBackground.scale = SpriteBackground.scale;
			}
			else if (tk2dCameraGame.resolutionOverride[0].autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.FitHeight || tk2dCameraGame.resolutionOverride[0].autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.FitWidth)
			{
				float needScale = 
					(tk2dCameraGame.resolutionOverride[0].autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.FitWidth ?
						tk2dCameraGame.ScreenExtents.height :
						tk2dCameraGame.ScreenExtents.width
					) / SpriteBackground.CurrentSprite.GetBounds().size.x;						

				// The background is never shrunk below its native size; for example, an extent of
				// 900 over a sprite width of 1024 gives 0.88, which is raised to 1.
				if (needScale < 1)
				{
					needScale = 1;
				}
				
				SpriteBackground.scale = new Vector3(needScale, needScale, needScale);				
				SpriteUiBackground.scale = SpriteBackground.scale;
				SpriteLoadingBackground.scale = SpriteBackground.scale;
			}
		}
		
		
		/// <summary>
		/// Runs when the account save has been fetched; on failure nothing is refreshed.
		/// </summary>
		public void CallbackForGameplaySaveFetched(bool success)
		{
			if (success)
			{
				if (ThePacksBehaviour != null)
				{				
					ThePacksBehaviour.UpdateAvailablePacks();

					ThePacksBehaviour.UpdateDailyItem(NorvitiaSave.SaveType.NorvitiaAccounts);                    
                    ThePacksBehaviour.UpdatePremiumDailyItem(NorvitiaSave.SaveType.NorvitiaAccounts);

                    // This is the same one-time clean for saves fetched from an account. Here the
                    // marker is cleanSaveNorvitiaAccounts.
                    if (Globals.options.cleanSaveNorvitiaAccounts < 2)
					{
						Globals.saveManager.Clean();
						Globals.options.cleanSaveNorvitiaAccounts = 2;
					}
				}
			}
		}


		public void CallbackBeforeGameplayHasBeenFetched()
		{

		}


		private void ProcessNotifications()
		{
		}
		


		/// <summary>
		/// Order matters here: the resolution scale and hide positions are set before the packs are
		/// built, and the save is loaded before options, daily items and prices read from it.
		/// </summary>
		void Start()
		{
			SimpleRNG.SetSeedFromSystemTime();
			
			tk2dUIManager.KxCheckForModification();
					
			Globals.CameraGame = CameraGame;
			Globals.SetGameResolutionScale(CameraGame, tk2dCameraGame);
			SetupPositions();
						
			ThePacksBehaviour.CreatePacks();
			
			// The load, language setup and one-time clean run only while no save manager exists,
			// so a later run of Start reuses the loaded data.
			if (Globals.saveManager == null)
			{
				Globals.saveManager = new NorvitiaSaveManager();
				Globals.saveManager.Load(NorvitiaSave.SaveType.Local);							
				
				// The cloud save is loaded over the local one, and the flag is cleared so this
				// happens only once.
				if (Globals.ScheduledCloudLoad)	// loaded from server then directly loaded the cloud save
				{				
					Globals.saveManager.Load(NorvitiaSave.SaveType.Cloud);
					Globals.ScheduledCloudLoad = false;
				}
			
				Globals.SetGameLanguage();				
				
				Globals.textManager.Refresh();
			
				Globals.ReplacePcBuildText();							

				// The marker is set to 2 so the clean never repeats; the Save call near the end of
				// Start stores it.
				if (Globals.options.cleanSaveLocal < 2)
				{
					Globals.saveManager.Clean();
					Globals.options.cleanSaveLocal = 2;
				}
			}

			PackDownloadManager.CreateCustomFolder();

			ThePacksBehaviour.CleanDailyPuzzles(false);
			ThePacksBehaviour.UpdateDailyItem(NorvitiaSave.SaveType.Local);
            ThePacksBehaviour.UpdatePremiumDailyItem(NorvitiaSave.SaveType.Local);
            			
			// Detects a puzzle to resume: for example, PreviousProgress "p12" matches InProgress
			// "p3|p12|". When it matches, the overlay is hidden at once because LateStart will
			// start that puzzle; otherwise the screen fades in from black.
			if (string.IsNullOrEmpty(Globals.options.PreviousProgress) || !Globals.options.InProgress.Contains(Globals.options.PreviousProgress + "|"))
			{
				FadeOutOverlayBlack();
			}
			else
			{
				GoUiBackground.SetActive(true);
				SpriteOverlayBlackBackground.gameObject.SetActive(false);
			}
			
			if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay)
			{
				NorvitiaIapSystem.Instance.UpdatePricesVoxelBustersBilling();
			}
			else
			{
				NorvitiaIapSystem.Instance.UpdatePricesUnityIAP();
				NorvitiaIapSystem.Instance.UpdatePurchasedItemsUnityIAP();
			}

			if (Globals.options.FirstLaunch)
			{
				ThePacksBehaviour.RemoveShopNewMarks();
			}

			ThePacksBehaviour.AddRatePack(false);
			ThePacksBehaviour.AddSecretPack(false);
			ThePacksBehaviour.UpdateAvailablePacks();

			ThePacksBehaviour.ProcessTextFileDaily(Globals.options.CurrentCustomDailys);
			SetBackgroundScale();

			SetupOptions();	
			
			NorvitiaNetwork.Instance.CheckFeed(false);
						
			// The startup panel opened here is what makes LateStart skip opening it a second time.
			if (Globals.options.FirstLaunch)
			{
				AnalyticsLogEvent("NorvitiaPlatform", NorvitiaPlatform.platformType.ToString());

				TheTutorial.TutorialTouchMessage = true;
				
				// Go for the tutorial
				TheStartupBehaviour.Setup();
				TransformPanelMainStartup.gameObject.SetActive(true);
				TheStartupBehaviour.ShowTutorialMessage();
				TheStartupBehaviour.Activate();
			}
						
			if (Globals.norvitiaAccountsBehavior != null)
			{
				Globals.norvitiaAccountsBehavior.CallbackGameplayHasBeenFetched = CallbackForGameplaySaveFetched;
				Globals.norvitiaAccountsBehavior.CallbackBeforeGameplayHasBeenFetched = CallbackBeforeGameplayHasBeenFetched;
			}
						
			ProcessNotifications();
			
			TheNorvitiaImagePicker.Setup();
			
			// Fps
			Destroy(TransformPanelFps.gameObject);
			
			// Update message
			wasFullscreen = Screen.fullScreen;
						
			// The update message is shown at most once, and never on the first launch. In every
			// branch ShownUpdateMessage is set to Globals.UPDATE_VERSION, so it will not be shown later either.
			if (Globals.HasUpdateMessage() && !string.IsNullOrEmpty(Globals.UPDATE_VERSION) && !Globals.options.FirstLaunch && Globals.options.ShownUpdateMessage != Globals.UPDATE_VERSION)
			{
				Globals.options.ShownUpdateMessage = Globals.UPDATE_VERSION;
				
				showUpdateMessage = true;				
			}
			else
			{
				Globals.options.ShownUpdateMessage = Globals.UPDATE_VERSION;
			}
			
			// FirstLaunch is cleared only after every first-launch check above, including the
			// update message test, has read it.
			if (Globals.options.FirstLaunch)
			{
				Globals.options.FirstLaunch = false;
			}
			
			// A single save stores all the option changes made above.
			Globals.saveManager.Save(false, true);			
				
			Globals.Log("HD: " + Globals.Is2x.ToString() + ", Tablet: " + Globals.IsTablet().ToString() + ", Low Memory Device: " + Globals.IsLowMemoryDevice().ToString() + ", " + SystemInfo.systemMemorySize.ToString() + ", " + CameraGame.pixelWidth.ToString() + "x" + CameraGame.pixelHeight.ToString() + ", " + SystemInfo.operatingSystem);
			
		  	// Seeding the size here means the first Update sees no change; firstResize then also
		  	// ignores the first real change.
		  	CurrentWindowWidth = CameraGame.pixelWidth;
			CurrentWindowHeight = CameraGame.pixelHeight;
						
			LogDayManager();
						
			// Resizes the window once only, because the option is saved as true.
			if (!Globals.options.resetMacOsWindow)
			{
				Globals.options.resetMacOsWindow = true;
				
				
				SetWindowSize();
			}

            // Delay setup ads
            StartCoroutine(LateSetupAds());

            // Started by name so that ResizedWindow can stop it with StopCoroutine("LateStart"),
            // which only affects coroutines started by string.
            StartCoroutine("LateStart", true);
		}



		/*
		 * For Ad consent
		 */
		IEnumerator LateSetupAds()
		{
			yield return new WaitForSeconds(1);

			yield return new WaitForSeconds(1);

		}


		/// <summary>
		/// isStartup is true only when called from Start; ResizedWindow passes false so that a
		/// resize never resumes a puzzle or opens the startup screen again.
		/// </summary>
		private IEnumerator LateStart(bool isStartup)
		{
			// The layout runs once at once and again after two frame ends and a tenth of a second,
			// so the second pass uses the camera extents as they stand after those frames.
			LateStartCode();

			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForSeconds(0.1f);

			LateStartCode();
			
			for (int i = 0; i < Globals.ListGuiAnchor.Count; i++)
			{
				GuiAnchor theAnchor = Globals.ListGuiAnchor[i];
				
				if (theAnchor != null)
				{
					// Each anchor is set up in its own try, so an exception in one does not stop
					// the remaining anchors.
					try
					{
						theAnchor.Setup();
					}
					catch
					{

					}
				}
			}
			
			if (isStartup)
			{
				bool foundPuzzleToLoad = false;
				
				// Continue with progress if the game was closed mid puzzle
				if (string.IsNullOrEmpty(Globals.GotCrashedCustomPhoto) &&
					!string.IsNullOrEmpty(Globals.options.PreviousProgress) &&
					Globals.options.InProgress.Contains(Globals.options.PreviousProgress + "|"))
				{
					ThePacksBehaviour.UpdateDailyItem(NorvitiaSave.SaveType.Local);
                    ThePacksBehaviour.UpdatePremiumDailyItem(NorvitiaSave.SaveType.Local);
                    ThePacksBehaviour.UpdateCustomPhotoGroup();
					// The progress group must be found first, because the item is looked up among
					// that group's children by the PreviousProgress id.
					ThePacksBehaviour.CurrentPackDataGroup = ThePacksBehaviour.ProgressPackDataGroup;
					
					if (ThePacksBehaviour.CurrentPackDataGroup != null)
					{
						ThePacksBehaviour.UpdateProgressGroup();
						
						ThePacksBehaviour.CurrentPackDataItem = ThePacksBehaviour.FindItemInPackDataBaseList(ThePacksBehaviour.CurrentPackDataGroup.ListChildren, Globals.options.PreviousProgress) as PackDataItem;
					}
					
					// On success the group is cleared once the game has started and the item is
					// kept. On failure both are cleared so no half-chosen pack stays selected.
					if (ThePacksBehaviour.CurrentPackDataGroup != null && ThePacksBehaviour.CurrentPackDataItem != null)
					{
						foundPuzzleToLoad = true;
						
						ThePacksBehaviour.DownloadTextureMain();
						ThePacksBehaviour.StartGame(true);
						ThePacksBehaviour.CurrentPackDataGroup = null;
					}
					else
					{
						ThePacksBehaviour.CurrentPackDataGroup = null;
						ThePacksBehaviour.CurrentPackDataItem = null;
					}
				}
				
				// Opens the start screen only when nothing was resumed and the first-launch
				// tutorial has not already opened the startup panel.
				if (!foundPuzzleToLoad && !TransformPanelMainStartup.gameObject.activeInHierarchy)
				{
					// Go to the start screen
					TheStartupBehaviour.Setup();						
					TransformPanelMainStartup.gameObject.SetActive(true);
					TheGameMenuBehaviour.Activate();
					TheStartupBehaviour.Activate();
				}
				
				if (!string.IsNullOrEmpty(Globals.GotCrashedCustomPhoto))
				{
					Globals.GotCrashedCustomPhoto = "";
				}

				if (ThePuzzle != null && ThePuzzle.TransformSmallPreview != null && ThePuzzle.AnchorSmallPreview != null)
				{
					ThePuzzle.AnchorSmallPreview.Setup();
					ThePuzzle.TransformSmallPreview.SetWithCurrentZ(ThePuzzle.AnchorSmallPreview.transform.localPosition);
				}
				
				// After full-screen change (late)
				Invoke("LateResetFullscreen", 1);
			}
			
			/* ADS */
			if (Globals.CanShowPrivacyPolicyConsent())
			{
				GoogleMobileAds.Ump.Api.ConsentInformation.Update(new GoogleMobileAds.Ump.Api.ConsentRequestParameters()
				{
					TagForUnderAgeOfConsent = false,
				}, OnConsentInfoUpdated);				
			}
			/* ADS*/
			
			if (showUpdateMessage)
			{
				// The flag is cleared before the box is shown, so later LateStart runs after a
				// resize do not show the message again.
				showUpdateMessage = false;
				
				TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
					(Globals.options.KulKar ? "^cFF0FNew in this version:^cFFFF\n\n- Added 1 new free pack: Wild Animals 3.\n\nEnjoy!" : "^cFF0FNew in this version:^cFFFF\n\n- Added 1 new free pack: Wild Animals 3.\n\nEnjoy!"),
					Globals.textManager.GetText("OK"));
			}
			
			Globals.UpdatePuzzleTextManager();

			// Unloads unused assets and forces a collection at the end of every LateStart pass.
			Resources.UnloadUnusedAssets();

            GC.Collect();
		}
		
		
		private void LateStartCode()
		{
			SetupPositions();
			SetBackgroundScale();
		}
		
		
		private void LateResetFullscreen()
		{
		}
		
		
			
		/// <summary>
		/// An update error is only logged, and the consent form is requested anyway.
		/// </summary>
		void OnConsentInfoUpdated(GoogleMobileAds.Ump.Api.FormError consentError)
		{
			try
			{
				if (consentError != null)
				{
					// Handle the error.
					Globals.Log("OnConsentInfoUpdated Error: " + consentError?.ToString());
				}

				// If the error is null, the consent information state was updated.
				// You are now ready to check if a form is available.

				GoogleMobileAds.Ump.Api.ConsentForm.LoadAndShowConsentFormIfRequired((GoogleMobileAds.Ump.Api.FormError formError) =>
				{
					if (formError != null)
					{
						// Consent gathering failed.
						Globals.Log("OnConsentInfoUpdated Error Gathering: " + formError?.ToString());
					}
                    
                    // Set in the form callback whether or not gathering failed, then the iOS check
                    // runs.
                    Globals.options.askedAdsConsent = true;
                    IosCheckATTContent();
				});
			}
			catch (Exception)
			{

			}
		}

        public void IosCheckATTContent(bool force = false)
        {
            if (Globals.options != null)
            {
                if (Globals.options.KulKar || Globals.options.KulFyr)
                {
                    return;
                }
            }


        }


		/// <summary>
		/// Bar panels slide 220 units sideways. The main panel hides one screen height plus 10
		/// above and the bottom panel the same distance below, while the small panels use half the
		/// height. For example, a height of 768 gives 778, -778, 394 and -394.
		/// </summary>
		private void SetupPositions()
		{
			POSITION_EXTRA_BAR_PANEL_HIDE = new Vector3(220, 0, 0);
			POSITION_BAR_PANEL_HIDE = new Vector3(-220, 0, 0);
			POSITION_MAIN_PANEL_HIDE = new Vector3(0, tk2dCameraGame.ScreenExtents.height + 10, 0);
			POSITION_BOTTOM_PANEL_HIDE = new Vector3(0, -(tk2dCameraGame.ScreenExtents.height + 10), 0);
			POSITION_BOTTOM_SMALL_PANEL_HIDE = new Vector3(0, -(tk2dCameraGame.ScreenExtents.height / 2 + 10), 0);
			POSITION_TOP_SMALL_PANEL_HIDE = new Vector3(0, tk2dCameraGame.ScreenExtents.height / 2 + 10, 0);
		}
		
		
		/// <summary>
		/// Applies the music volume and the UI sound volume, then the background.
		/// </summary>
		public void SetupOptions()
		{
			if (TheMusicPlayer != null)
			{
				TheMusicPlayer.UpdateVolume();
			}
			
			tk2dUIAudioManager.Instance.audioSrc.volume = Globals.options.SoundVolume;
			
			BackgroundItem theBackgroundFile = TheOptionsBehaviour.FindBackgroundItem(Globals.options.Background);
			
			if (theBackgroundFile != null)
			{										
				theBackgroundFile.Init();
				
				// When the chosen background must be downloaded and is not cached yet, the default
				// background is selected first; the saved choice below is then passed to
				// LoadBackground in every case.
				if (theBackgroundFile.IsDownloadable && !theBackgroundFile.IsFileCached())
				{
					LoadBackground(Globals.OPTION_DEFAULT_BACKGROUND);
				}
			}
			
			LoadBackground(Globals.options.Background);
		}

		
		public void CheckAppShortcutTapiOS()
		{
		}
		
		
		/// <summary>
		/// Tap and drag gestures are forwarded to ThePuzzle with no null check, unlike
		/// ResizedWindow.
		/// </summary>
		void OnTap(TapGesture gesture)
		{
			ThePuzzle.OnTap(gesture);
		}
		
		
		void OnPinch(PinchGesture gesture)
		{
		}


		void OnDoubleTap(TapGesture gesture)
		{
		}
		
		
		void OnDrag(DragGesture gesture)
		{
			ThePuzzle.OnDrag(gesture);
		}
		

		/// <summary>
		/// Maps piece set 0, 1 and 2 to their names; any other value gives an empty string.
		/// </summary>
		public string GetPieceSetString(int theSet)
		{
			switch (theSet)
			{
				case 0:
					return "Standard";
				case 1:
					return "Spike";
				case 2:
					return  "Rectangle";
			}
			
			return "";
		}
		
		
		
		// Callbacks
		public void MessageBoxAdsConsent(MessageBoxBehaviour.MSGBOX_RESULT result)
		{
			if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
			{
                Application.OpenURL("https://www.puzzlemaker.example/privacy/");
                TheMessageBoxBehaviour.CancelClose = true;
            }
		}


		/// <summary>
		/// Activate is used in this class both to open a hidden panel and to close a showing one,
		/// so the state check makes this button open the menu only.
		/// </summary>
		public void ButtonMenu()
		{
			if (Instance.TheGameMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
			{
				
				Instance.TheGameMenuBehaviour.Activate();
			}
		}


		/// <summary>
		/// Records that the tutorial hint was used, hides the hint and stops the button's tween
		/// before opening the menu.
		/// </summary>
		public void ButtonPuzzleMenu()
		{
			Globals.options.TutorialPuzzleMenuClicked = true;
			Instance.GoTutorialPuzzleMenu.SetActive(false);

			ThePuzzle.StopTweenPuzzleMenuButton();

			if (Instance.ThePuzzleMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
			{
				Instance.ThePuzzleMenuBehaviour.Activate();
			}
		}

		/// <summary>
		/// Makes sure the game menu is showing before passing the action to it.
		/// </summary>
		public void ButtonPuzzles()
		{
			if (TheGameMenuBehaviour.PanelState != NorvitiaPanel.PANEL_STATE.SHOWING)
			{
				TheGameMenuBehaviour.Activate();
			}

			TheGameMenuBehaviour.ButtonPuzzles();
		}
		
		public void ButtonPause()
		{
			ThePuzzleMenuBehaviour.ButtonPause();
		}
		
		
		public void ButtonCloseSmallPreview()
		{
			ThePuzzle.ActivatePreviewWindow();
		}

		public void ButtonNorvitiaBannerAd()
		{
			if (TheNorvitiaAdBanner != null)
			{
				TheNorvitiaAdBanner.ButtonClickedAd();
			}
		}


		public void ButtonPanelBarBack()
		{
			if (OnPanelBarBackClicked != null)
			{
				OnPanelBarBackClicked();
			}
		}
		
		
		/// <summary>
		/// A name with no matching background item changes nothing.
		/// </summary>
		public void LoadBackground(string background)
		{
			BackgroundItem theBackgroundFile = TheOptionsBehaviour.FindBackgroundItem(background);
			
			if (theBackgroundFile != null)
			{				
				theBackgroundFile.Init();
				
				TheOptionsBehaviour.SelectedBackground(theBackgroundFile);
			}
		}
		
		
		public void MakeScreenBlack()
		{
			SpriteOverlayBlackBackground.color = new Color(0, 0, 0, 1);
			SpriteOverlayBlackBackground.gameObject.SetActive(true);			
		}
		
		
		/// <summary>
		/// Returns early when there is no overlay.
		/// </summary>
		public void FadeOutOverlayBlack()
		{
			// No overlay window, because game is being debugged from the main puzzle scene
			if (SpriteOverlayBlackBackground == null)
			{
				return;
			}
			
			// Stops any earlier fade so two tweens never drive the same sprite.
			if (TweenFadeoutBlack != null)
			{
				TweenFadeoutBlack.Stop();
				TweenFadeoutBlack = null;
			}
			
			SpriteOverlayBlackBackground.color = Color.black;			
			SpriteOverlayBlackBackground.gameObject.SetActive(true);
			
			// Resets to opaque black, waits 0.75 before fading to fully transparent with duration
			// argument 1, and then the completion handler hides the sprite.
			TweenFadeoutBlack = TweenTKSpriteCA.Add(SpriteOverlayBlackBackground.gameObject, 1, new Color(0, 0, 0, 0.0f)).Delay(0.75f).Then(TweenFadeOutOverlayBlackCompleted);
		}
		
		
		public void TweenFadeOutOverlayBlackCompleted()
		{
			SpriteOverlayBlackBackground.gameObject.SetActive(false);			
		}
		
		
		/// <summary>
		/// A spatialBlend of 0 makes the sound fully 2D. The source is returned so a caller can
		/// stop a looping clip.
		/// </summary>
		public AudioSource PlaySoundClip(AudioClip theSound, bool loop = false)
		{
			AudioSource src = TheSoundCore.GetNextAudioSource();
			src.clip = theSound;
			src.loop = loop;
			src.spatialBlend = 0;
		
			TheSoundCore.PlaySound(src);
			
			return src;
		}
		
		
		/* Analytics */
		public void AnalyticsLogEvent(string name, string parameter)
		{
		}
		
		
		public void AnalyticsLogEventWithParameters(string eventName, Dictionary<string, object> eventParameters)
		{
		}
		


		/// <summary>
		/// Recomputes the resolution scale, then restarts LateStart as a non-startup pass so
		/// positions, background and anchors follow the new size.
		/// </summary>
		public void ResizedWindow()
		{			
			Globals.SetGameResolutionScale(CameraGame, tk2dCameraGame);
			
			StopCoroutine("LateStart");
			StartCoroutine("LateStart", false);
						
			Globals.Log("Resized window.");
			
			// Continue puzzle
			if (ThePuzzle != null && ThePuzzle.PuzzleState == Puzzle.PUZZLE_STATE.PLAYING)
			{
				for (int h = 0; h < ThePuzzle.puzzleWidth; h++)
				{
					for (int v = 0; v < ThePuzzle.puzzleHeight; v++)
					{
						PuzzlePiece thePiece = ThePuzzle.ArrayPieces[h, v];
						
						if (thePiece != null && !thePiece.IsLocked && !thePiece.IsRotating)
						{
							Vector3 oldPosition = thePiece.trans.localPosition;							
							Vector3 newPosition = thePiece.trans.localPosition;
							
							// Clamps a copy of the piece position; oldPosition then holds how far
							// the clamp moved it.
							ThePuzzle.ClampPositionWithinScreen(ref newPosition, Vector2.zero, Vector2.zero);

							oldPosition -= newPosition;

							// Check if moved significantly
							if ((int)Mathf.Abs(oldPosition.x) > 135 || (int)Mathf.Abs(oldPosition.y) > 135)
							{								
								thePiece.trans.localPosition = newPosition;

								// The whole connected group is moved with the piece so joined
								// pieces stay together.
								List<PuzzlePiece> pieceGroup = ThePuzzle.FindConnectionsItem(thePiece).ListPieces;
								
								ThePuzzle.MovePiecesIntoPlace(thePiece, pieceGroup);
							}
						}
					}
				}
			}
		}

		
		/// <summary>
		/// Does nothing if the finished panel is already open. newStars must hold at least two
		/// entries, and the stars panel appears when either of the first two is set.
		/// </summary>
		public void ShowPanelFinished(bool[] newStars, bool setIsTutorialPuzzle, int puzzleTime)
		{			
			if (TheFinishedMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
			{
				if (ThePuzzleMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING)
				{
					// Closes the puzzle menu first so both menus are never open together.
					ThePuzzleMenuBehaviour.Activate();
				}
				
				TheFinishedMenuBehaviour.Show(newStars, setIsTutorialPuzzle, puzzleTime);
				
				if (newStars[0] || newStars[1])
				{
					TheStarsBehaviour.Show();
				}
			}
		}
		
		
		// Quick check for updates
		void Update()
		{
			UpdateKeys();
			
			UpdateResize();
		}


		void UpdateResize()
		{
			// The first size change after startup is only recorded, not handled; later changes run
			// ResizedWindow.
			if (CameraGame.pixelWidth != CurrentWindowWidth || CameraGame.pixelHeight != CurrentWindowHeight)
			{				  				
				CurrentWindowWidth = CameraGame.pixelWidth;
				CurrentWindowHeight = CameraGame.pixelHeight;
				
				if (firstResize)
				{
					firstResize = false;
				}
				else
				{
					ResizedWindow();
				}
			}
			
			if (wasFullscreen != Screen.fullScreen)
			{
				wasFullscreen = Screen.fullScreen;
				
				// Restarting by name debounces toggles: each new toggle within 0.75 seconds
				// restarts the wait.
				StopCoroutine("ThreadWaitFullscreen");
				StartCoroutine("ThreadWaitFullscreen");
			}
		}
		

		private bool firstResize = true;
		private bool wasFullscreen = false;
		
		
		/// <summary>
		/// After the wait, a windowed screen gets the default window size and a fullscreen screen
		/// gets the last entry of Screen.resolutions; ResizedWindow then runs at once.
		/// </summary>
		IEnumerator ThreadWaitFullscreen()
		{
			yield return new WaitForSeconds(0.75f);

			if (! Screen.fullScreen)
			{
				SetWindowSize();
			}
			else
			{
				Screen.SetResolution(Screen.resolutions[Screen.resolutions.Length - 1].width, Screen.resolutions[Screen.resolutions.Length - 1].height, true);
			}
			
			ResizedWindow();
		}


		/// <summary>
		/// Uses 80 percent of the desktop height at a 1.6 aspect ratio; for example, a height of
		/// 1080 gives 864, and a width of 1382 after truncation.
		/// </summary>
		void SetWindowSize()
		{
			int newHeight = (int)(SceneLoad.desktopResolution.height * 0.8f);
			
			Screen.SetResolution((int)(newHeight * 1.6f), newHeight, false);
		}
		
		
		
		/// <summary>
		/// Each Escape tap on the startup panel adds one and schedules a reset five seconds later.
		/// Invoke does not cancel earlier resets, so the count returns to zero five seconds after
		/// the first tap of a run.
		/// </summary>
		int numBackExitTapped = 0;
		
		void InvokeResetExitTaps()
		{
			numBackExitTapped = 0;
		}


        public enum DelayedActionType
        {
            Seconds,
            EndOfFrame,
            OneFrame
        }
        /// <summary>
        /// The caller must pass the result to StartCoroutine. After waiting the chosen seconds, one
        /// frame or the end of the frame, it runs the action if one is given.
        /// </summary>
        public IEnumerator DelayedCoroutine(Action theAction, DelayedActionType theType, float seconds = 0)
        {
            switch (theType)
            {
                case DelayedActionType.Seconds:
                    yield return new WaitForSeconds(seconds);
                    break;
                case DelayedActionType.OneFrame:
                    // Yielding 0 resumes on the next frame.
                    yield return 0;
                    break;
                case DelayedActionType.EndOfFrame:
                    yield return new WaitForEndOfFrame();
                    break;
            }

            if (theAction != null)
            {
                theAction();
            }
        }





        /// <summary>
        /// Escape is handled in priority order: an open message box first. Next, when a main panel
        /// is set, packs, the back bar, an open menu or the startup counter are handled, but
        /// nothing while the loading panel is active. With no main panel it closes the puzzle menu
        /// or game menu, opens the menu on PC, and otherwise quits.
        /// </summary>
        void UpdateKeys()
		{
			if (Input.GetKeyUp(KeyCode.Escape))
			{				
				if (TheMessageBoxBehaviour.IsActive)
				{
					TheMessageBoxBehaviour.ButtonBack();
				}
				else if (CurrentMainPanel != null) // Secondary panels
				{
					if (! TheLoadingGameBehaviour.IsActive) // Loading panel
					{						
						if (ThePacksBehaviour.IsActive) // Packs panel
						{
							ThePacksBehaviour.ButtonGoBack();
						}
						else if (TransformPanelBarBackMenu.gameObject.activeSelf && OnPanelBarBackClicked != null) // Has option to go back
						{
							OnPanelBarBackClicked();
						}
						else if (TheGameMenuBehaviour.IsActive && TheGameMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING) // Menu Button in packs
						{
							TheGameMenuBehaviour.Activate();
						}
						else if (TheStartupBehaviour.IsActive) // Startup
						{							
							Invoke("InvokeResetExitTaps", 5f);							
							numBackExitTapped++;
						}
					}					
				}
				else if (ThePuzzleMenuBehaviour.IsActive && ThePuzzleMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING) // Puzzle menu button
				{
					ThePuzzleMenuBehaviour.Activate();					
				}
				else if (TheGameMenuBehaviour.IsActive && TheGameMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING) // Menu Button From Main Puzzle
				{
					TheGameMenuBehaviour.Activate();
				}
				else if (Globals.IsPcBuild())
				{
					TheGameMenuBehaviour.Activate();
				}
				else
				{
					Application.Quit();
				}
			}


			// Menu or Space toggles the puzzle menu, but only while its button is visible and no
			// tutorial or touch message is showing.
			if (Input.GetKeyUp(KeyCode.Menu) || Input.GetKeyUp(KeyCode.Space))
			{
				if (! TheTutorial.IsActive && ! TheTutorial.TutorialTouchMessage)
				{
					if (GoButtonPuzzleMenu.activeInHierarchy)
					{
						ThePuzzleMenuBehaviour.Activate();
					}
				}
			}			
		}
	}
