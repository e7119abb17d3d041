/*
 * Drives the puzzle-pack screen. It holds the catalogue of free and shop packs and derives the
 * daily and premium daily puzzles from the current date. It lays out a scrolling grid of pooled
 * tiles and headers, and it runs the options view where a puzzle's size is chosen before loading.
 * ShowList refreshes the daily, custom-photo and progress groups, then CreateList despawns the old
 * tiles and places new ones while accumulating contentLength, which finally sizes the scroll area.
 * Clicks arrive in ClickedPackBase, which opens a group through ShowList or a puzzle through
 * ShowPuzzle, ShowGameOptions, ButtonPlay, StartGame and StartLoadingGame. CurrentPackDataGroup
 * (null means the top-level collection), CurrentPackDataItem, the currentColumn/maxColumn grid
 * cursor and SpawnedItems are shared by nearly every method, so their order of updates matters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using VoxelBusters.EssentialKit;
using UnityEngine.SceneManagement;

public class PacksBehaviour : NorvitiaPanel 
{
	// Public
	public Transform PrefabPackGroup;
	/// <summary>
	/// Prefabs from here down are spawned from the pool named PoolMain by the Add* builders,
	/// recorded in SpawnedItems, and returned to the pool by ClearSpawnedItems.
	/// </summary>
	public Transform PrefabPackItem;
	public Transform PrefabPackGroupHeader;
	public Transform PrefabPackPremiumGroupHeader;
	public Transform PrefabPackHeader;
	public Transform PrefabPackManageHeader;
	public Transform PrefabPackShopGroupHeader;
	public Transform PrefabPackFeatured;
	public Transform PrefabPackFeaturedGroup;
	public Transform PrefabPackProgressHeader;
	/// <summary>
	/// Parent of every list row and tile. Rows are placed at local y = -contentLength, so the list
	/// grows downward from this transform.
	/// </summary>
	public Transform TransformListParent;
	/// <summary>
	/// Spinner shown while a puzzle preview is awaited; Update rotates it only while rotateWaiting
	/// is true.
	/// </summary>
	public Transform TransformWaiting;
	public tk2dUIScrollableArea ScrollableArea;
	/// <summary>
	/// Replaced by AddFeaturedBar with the scroll area of the featured bar it spawns, so it refers
	/// to the bar built most recently.
	/// </summary>
	public tk2dUIScrollableArea ScrollableAreaFeatured;
	public tk2dUIScrollbar Scrollbar;
	/// <summary>
	/// GoGameOptions and GoPacksList are the two views of this panel; ShowList shows the list and
	/// ShowGameOptions swaps to the options view.
	/// </summary>
	public GameObject GoGameOptions;
	public GameObject GoPacksList;
	/// <summary>
	/// Three star sprites, indexed 0 to 2 by UpdateGameOptions for the first, second and third
	/// star.
	/// </summary>
	public tk2dSprite[] SpriteStars;
	public tk2dTextMesh LabelNumPieces;
	public tk2dTextMesh LabelSize;
	public tk2dTextMesh LabelMessage;
	public tk2dTextMesh LabelButtonPlay;
	public tk2dTextMesh LabelDescription;
	public tk2dTextMesh LabelPremiumPuzzle;	
	public GameObject GoButtonCustomPhoto;
	public GameObject GoButtonCustomCamera;
	public GameObject GoButtonPreviewCustom;
	public GameObject GoSpritePreview;
	public GameObject GoPreviewShadow;
	public GameObject GoLabelAllBought;
	/// <summary>
	/// Shared material put on each spawned tile's preview sprite; it is assigned once per pooled
	/// instance, tracked by hasSetMaterial, which survives despawn and respawn.
	/// </summary>
	public Material MaterialPreview;
	/// <summary>
	/// Carries the selected puzzle's preview in the options view; SetPreviewTexture empties it
	/// first so an old preview never lingers.
	/// </summary>
	public Material MaterialPackPreview;
	/// <summary>
	/// Receives the piece-shadow overlay chosen by UpdateGameOptions for the current piece set and
	/// size.
	/// </summary>
	public Material MaterialPackShadow;
	public ScrollHelperBehavior ScrollHelper;
	/// <summary>
	/// Standalone item with the custom ID; UpdateProgressGroup adds it when InProgress lists that
	/// ID, and ClickedPackBase matches it by reference because it is given no Parent.
	/// </summary>
	public PackDataItem CustomPackDataItem = new PackDataItem(ID_CUSTOM);
	/// <summary>
	/// Rebuilt by UpdateDailyItem with NUM_SHOW_LAST_DAILYS fresh items; index 0 is today and index
	/// i is i days earlier.
	/// </summary>
	public List<PackDataItem> DailyPackDataItems = new List<PackDataItem>(); 
	/// <summary>
	/// Rebuilt by UpdatePremiumDailyItem; with NUM_SHOW_LAST_PREMIUMDAILYS at 1 it holds only
	/// today's premium puzzle.
	/// </summary>
	public List<PackDataItem> PremiumDailyPackDataItems = new List<PackDataItem>(); 
	public PackDataItem TutorialPackDataItem = new PackDataItem(ID_TUTORIAL);
	/// <summary>
	/// Built-in groups identified by the CODEID constants; their GroupType is set by the Update*
	/// methods, and they are kept in these fields apart from the two catalogue lists, which is why
	/// Save handles their children separately.
	/// </summary>
	public PackDataGroup CustomPhotoPackDataGroup = new PackDataGroup("custom", CODEID_CUSTOM, -1, "", 0, false, null);
	public PackDataGroup PremiumDailyPackDataGroup = new PackDataGroup("dailypremium", CODEID_PREMIUMDAILY, -1, "", 0, false, null);
	public PackDataGroup DailyPackDataGroup = new PackDataGroup("daily", CODEID_DAILY, -1, "", 0, false, null);
	public PackDataGroup ProgressPackDataGroup = new PackDataGroup("progress", CODEID_PROGRESS, -1, "", 0, false, null);
	public PackDataGroup ShopPackDataGroup = new PackDataGroup("shop", CODEID_SHOP, -1, "", 0, false, null);
	public PackDataGroup ManagePackDataGroup = new PackDataGroup("manage", CODEID_MANAGE, -1, "", 0, false, null);
	public PackDataGroup TutorialPackDataGroup = new PackDataGroup("tutorial", CODEID_TUTORIAL, -1, "", 0, false, null);
	public PackDataGroup CustomAddPhotoPackDataGroup = new PackDataGroup("customadd", CODEID_CUSTOMADD, -1, "", 0, false, null);

	// Constants
	public const string STAR_ON = "star-list-on";
	public const string STAR_OFF = "star-list-off";	
	/// <summary>
	/// Layout sizes in list units. Each header adds its own height to contentLength when spawned,
	/// while item and group tiles add a row height only when the next tile wraps to a new row.
	/// </summary>
	public const float PACK_ITEM_HEIGHT = 276.0f;
	public const float PACK_GROUP_HEIGHT = 314.0f;	
	public const float PACK_GROUP_HEADER_HEIGHT = 100.0f;	
	public const float PACK_GROUP_EXTRA = 40.0f;	
	public const float PACK_PREMIUM_GROUP_HEADER_HEIGHT = 360.0f;	
	public const float PACK_PROGRESS_HEADER_HEIGHT = 90.0f;	
	public const float PACK_MANAGE_HEADER_HEIGHT = 84.0f;
	public const float PACK_HEADER_HEIGHT = 74.0f;
	public const float PACK_SHOP_GROUP_HEADER_HEIGHT = 62.0f;
	public const float PACK_FEATURED_HEIGHT = 272.0f;
	public const float PACK_FEATURED_GROUP_WIDTH = 330.00f;	
	public const float PACK_FEATURED_TOP = 25.0f;
	public const float PACK_UPGRADE_HEIGHT = 110.0f;
	public const float PACK_GUI_HEIGHT = 60.0f;	
	/// <summary>
	/// Mutable on purpose: CreateList narrows these widths on web builds, exact 3:2 screens and
	/// narrow screens, and nothing in this class sets them back to the starting values.
	/// </summary>
	public static float PACK_ITEM_WIDTH = 138.0f;
	public static float PACK_GROUP_WIDTH = 138.0f;
	public static float BAR_WIDTH = 190.0f;
	/// <summary>
	/// Gap added above the first shop section, below the featured bar.
	/// </summary>
	public const float LIST_OFFSET = 40.0f;
	public const string ID_CUSTOM = "custom";
	public const string ID_DAILY = "daily";
	public const string ID_PREMIUMDAILY = "dailypremium";	
	public const string ID_TUTORIAL = "tutorial";	
	/// <summary>
	/// Code IDs given to the built-in groups, distinct from the two-letter codes of catalogue
	/// packs.
	/// </summary>
	public const string CODEID_CUSTOM = "10";	
	public const string CODEID_CUSTOMADD = "11";	
	public const string CODEID_DAILY = "20";	
	public const string CODEID_PREMIUMDAILY = "21";	
	public const string CODEID_PROGRESS = "30";	
	public const string CODEID_SHOP = "40";	
	public const string CODEID_MANAGE = "50";	
	public const string CODEID_TUTORIAL = "60";	
	/// <summary>
	/// Passed when constructing the rate and secret packs in AddRatePack and AddSecretPack.
	/// </summary>
	public const int NUM_RATE = 18;
	public const int NUM_SECRET = 18;
	/// <summary>
	/// Modulus of the daily rotation in GetDailyItem and the upper bound of numbers scanned by
	/// CleanDailyPuzzles.
	/// </summary>
	public const int NUM_DAILY = 1330;
	/// <summary>
	/// Modulus of the premium daily rotation; the result indexes the lines of the premium daily
	/// text asset.
	/// </summary>
	public const int NUM_PREMIUMDAILY = 2000;
	/// <summary>
	/// Number of past days kept in the daily group and spared from deletion by CleanDailyPuzzles
	/// when not forced.
	/// </summary>
	public const int NUM_SHOW_LAST_DAILYS = 7;
	public const int NUM_SHOW_LAST_PREMIUMDAILYS = 1;
	/// <summary>
	/// Cap on tiles placed in the featured bar, however many packs ProcessTextFilePacks marks as
	/// featured.
	/// </summary>
	public const int MAX_FEATURES = 6;
	/// <summary>
	/// Cap on custom photo puzzles, checked before the image picker opens.
	/// </summary>
	public const int MAX_CUSTOMPHOTOS = 100;
	/// <summary>
	/// Pieces per side that the plus and minus buttons step through; the piece count is the square,
	/// so 13 gives 169 pieces. currentSize must be one of these for the buttons to move.
	/// </summary>
	public static int[] PUZZLE_SIZE = { 2, 3, 4, 5, 6, 8, 10, 13, 16, 20, 25 };
	public static string CODE_IDS = "";
	public static string NUM_IDS = "";	
	/// <summary>
	/// Once this many preview loads are tracked, LoadTexturePreview evicts an off-screen one before
	/// starting another; low-memory devices use the smaller limit.
	/// </summary>
	public int NUM_PREVIEW_LOAD
	{
		get
		{
			if (Globals.IsLowMemoryDevice()) return 30; else return 60;
		}
	}	
	/// <summary>
	/// Every this many preview loads, LoadTexturePreview starts an asset unload and garbage
	/// collection.
	/// </summary>
	public int NUM_UNLOAD_LIMIT
	{
		get
		{
			if (Globals.IsLowMemoryDevice()) return 10; else return 50;
		}
	}
	
	// Private	
	private int currentSize = 5;	
	/// <summary>
	/// Grid cursor for tile placement. currentColumn is the next free column, reset to 0 by every
	/// header; maxColumn is computed by CreateList from screen width.
	/// </summary>
	private int currentColumn = -1;
	private int maxColumn = -1;	
	/// <summary>
	/// Group whose contents are shown; null means the top-level collection with the progress,
	/// daily, owned, shop, custom and manage tiles.
	/// </summary>
	public PackDataGroup CurrentPackDataGroup;
	public PackDataItem CurrentPackDataItem;
	public bool progressEditMode = false;
	/// <summary>
	/// Scrollbar value restored at the end of CreateList. OnHide stores it, and searches and some
	/// navigation reset it to 0 so a new list opens at the top.
	/// </summary>
	public float lastScrollPosition = 0.0f;	
	/// <summary>
	/// Running count used in tile names; CreateList resets it per build.
	/// </summary>
	public int NumItems;
	/// <summary>
	/// Set once a downloaded main texture is handed to the puzzle, so later completion callbacks
	/// are ignored; ShowPuzzle clears it for each new selection.
	/// </summary>
	public bool isLoadingGame = false;	
	/// <summary>
	/// Scroll position saved by ShowPuzzle as the value times PACK_GROUP_HEADER_HEIGHT truncated to
	/// int, or -1 when nothing is saved; ButtonMenuBack divides it back.
	/// </summary>
	public int previousScrollbarPosition = -1;	
	/// <summary>
	/// Every pooled instance spawned for the current list, paired with its pack tile component
	/// where one exists, so ClearSpawnedItems can release textures and despawn.
	/// </summary>
	public List<SpawnedItem> SpawnedItems = new List<SpawnedItem>();	
	public List<PackDataGroup> ListShopPackData = new List<PackDataGroup>();
	public List<PackDataGroup> ListAvailablePackData = new List<PackDataGroup>();
	public List<PackDataGroup> ListFeaturedPackData = new List<PackDataGroup>();
	/// <summary>
	/// Daily items created for the progress group; UpdateProgressGroup drops their textures before
	/// discarding them on the next rebuild.
	/// </summary>
	public List<PackDataItem> ListCreatedDailyProgress = new List<PackDataItem>();
	/// <summary>
	/// Tiles whose preview download was started, used by LoadTexturePreview to pick an off-screen
	/// one to unload.
	/// </summary>
	public List<TexturePreviewLoad> ListLoadedTexturePreview = new List<TexturePreviewLoad>();
	/// <summary>
	/// Date-keyed custom dailies filled by ProcessTextFileDaily; a match for a day replaces that
	/// day's numbered daily.
	/// </summary>
	public List<DailyCustomItem> ListDailyCustom = new List<DailyCustomItem>();
	/// <summary>
	/// Parallel cache with LoadedShadowTexturesNames: the texture at an index belongs to the name
	/// at the same index. Both are cleared whenever the options view opens or a game starts
	/// loading.
	/// </summary>
	public List<Texture2D> LoadedShadowTextures = new List<Texture2D>();
	public List<string> LoadedShadowTexturesNames = new List<string>();	
	/// <summary>
	/// Extra days added to every daily date calculation, shifting which daily and premium daily are
	/// chosen.
	/// </summary>
	public int dailyAddExtra = 0;	
	/// <summary>
	/// True until the first featured bar is built, so only the first bar snaps to its first tile
	/// and later ones snap to a random tile.
	/// </summary>
	bool firstFeatureBarCreation = true;
	/// <summary>
	/// Lines of the premium daily text asset, loaded on first use by GetPremiumDailyItemString.
	/// </summary>
	private string[] listPremiumDaily = null;
	bool rotateWaiting = false;
	/// <summary>
	/// Last search text seen by Update; a difference triggers a list rebuild.
	/// </summary>
	string previousSearch = "";
	/// <summary>
	/// Counts preview loads toward NUM_UNLOAD_LIMIT.
	/// </summary>
	int unloadCounter = 0;
	public tk2dTextMesh Label2ndStar;
	public tk2dTextMesh Label3rdStar;	
	public tk2dUIItem ItemCheckboxRotate;
	public BoxCollider ColliderCheckboxRotate;
	public tk2dUIToggleControl ToggleRotate;
	
	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainPacks;
	}
	
	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}
	
	public override bool HasAds()
	{
		return false;		
	}
	
	// Use this for initialization
	public void Start () 
	{	
		// Reads the saved size and rotation before UpdateGameOptions, so the stars and shadow
		// match them from the start.
		SetPuzzleOptions();	
		UpdateGameOptions();		
	}
	
	/// <summary>
	/// Reloads saved state of every pack in both catalogue lists, skipping nulls. Daily, custom and
	/// progress items are not touched here; they load when their Update* methods rebuild them.
	/// </summary>
	public void Load(NorvitiaSave.SaveType saveType)
	{
		for (int i = 0; i < ListAvailablePackData.Count; i++)
		{
			PackDataGroup pdg = ListAvailablePackData[i];
			if (pdg != null) pdg.Load(saveType);
		}
		for (int i = 0; i < ListShopPackData.Count; i++)
		{
			PackDataGroup pdg = ListShopPackData[i];
			if (pdg != null) pdg.Load(saveType);
		}			
	}
	
	/// <summary>
	/// Saves both catalogue lists, then the children of the custom photo, daily and premium daily
	/// groups one by one, because those groups are not in either catalogue list.
	/// </summary>
	public void Save()
	{
		for (int i = 0; i < ListAvailablePackData.Count; i++)
		{
			PackDataGroup pdg = ListAvailablePackData[i];
			if (pdg != null) pdg.Save();
		}
		for (int i = 0; i < ListShopPackData.Count; i++)
		{
			PackDataGroup pdg = ListShopPackData[i];
			if (pdg != null) pdg.Save();
		}
		if (CustomPhotoPackDataGroup != null)
		{
			for (int i = 0; i < CustomPhotoPackDataGroup.ListChildren.Count; i++)
			{
				PackDataBase pdb = CustomPhotoPackDataGroup.ListChildren[i];
				if ((pdb != null) && (pdb is PackDataItem)) (pdb as PackDataItem).Save();
			}
		}
		if (DailyPackDataGroup != null)
		{
			for (int i = 0; i < DailyPackDataGroup.ListChildren.Count; i++)
			{
				PackDataBase pdb = DailyPackDataGroup.ListChildren[i];
				if ((pdb != null) && (pdb is PackDataItem)) (pdb as PackDataItem).Save();
			}
		}
		if (PremiumDailyPackDataGroup != null)
		{
			for (int i = 0; i < PremiumDailyPackDataGroup.ListChildren.Count; i++)
			{
				PackDataBase pdb = PremiumDailyPackDataGroup.ListChildren[i];
				if ((pdb != null) && (pdb is PackDataItem)) (pdb as PackDataItem).Save();
			}
		}
	}
	
	/// <summary>
	/// Clears the shared swipe list before rebuilding the current view, so no swipe from another
	/// area carries into this list.
	/// </summary>
	public override void OnShow()
	{
		tk2dUIScrollableArea.ActiveSwipeList = null;
		ShowList(CurrentPackDataGroup);
	}

	/// <summary>
	/// Brings the scrollbar back into view for 1.5 whenever the list scrolls.
	/// </summary>
	void OnScroll()
	{
		ScrollHelper.FadeInScrollbar(1.5f);
	}
	
	public override void OnHide()
	{
		// Remembers the scroll position so the next CreateList returns the user to the same place.
		lastScrollPosition = Scrollbar.Value;	
		SceneMain.Instance.TheGameMenuBehaviour.CheckActiveButton(SceneMain.Instance.TheGameMenuBehaviour.SpriteButtonPuzzles, this);
		SceneMain.Instance.TheGameMenuBehaviour.CheckActiveButton(SceneMain.Instance.TheGameMenuBehaviour.SpriteButtonShop, this);
		SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(false);
		GoGameOptions.SetActive(false);
	}
	
	/// <summary>
	/// Despawns every tile once the panel is fully hidden and unloads the assets they referenced.
	/// </summary>
	public override void OnHideFinished()
	{
		base.OnHideFinished();
		ClearSpawnedItems("*");
		StartCoroutine(ThreadUnloadResources());				
	}
	
	/// <summary>
	/// Loads the premium daily list from resources. Lines are split on CRLF only, so the index of a
	/// line is the number returned by GetPremiumDailyItem.
	/// </summary>
	private void PreparePremiumDaily()
	{
		TextAsset txt = Resources.Load<TextAsset>("text/premiumdaily");
		listPremiumDaily = txt.text.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
	}
	
	private int GetTodaysDailyItem()
	{
		return GetDailyItem(0);
	}
	
	/// <summary>
	/// Picks the daily number from whole days elapsed since a fixed reference date, plus offsetDay
	/// and dailyAddExtra, then adds 1 and wraps with NUM_DAILY. For example, 10 elapsed days gives
	/// 11, and 1329 elapsed days gives (1329 + 1) % 1330 = 0, which is replaced by 665. A negative
	/// offsetDay looks back that many days.
	/// </summary>
	private int GetDailyItem(int offsetDay)
	{
		System.TimeSpan diff = (System.DateTime.Now - new System.DateTime(2017, 9, 21)) + new System.TimeSpan(offsetDay + dailyAddExtra, 0, 0, 0);
		int numItem = ((int)diff.TotalDays + 1) % NUM_DAILY;
		numItem = Mathf.Clamp(numItem, 0, NUM_DAILY);
		if (numItem == 0) numItem = 665;
		return numItem;
	}
	
	/// <summary>
	/// Same rotation as GetDailyItem with modulus NUM_PREMIUMDAILY, and a zero result replaced by
	/// 1000; the result is an index into listPremiumDaily.
	/// </summary>
	private int GetPremiumDailyItem(int offsetDay)
	{
		System.TimeSpan diff = (System.DateTime.Now - new System.DateTime(2017, 9, 21)) + new System.TimeSpan(offsetDay + dailyAddExtra, 0, 0, 0);
		int numItem = ((int)diff.TotalDays + 1) % NUM_PREMIUMDAILY;
		numItem = Mathf.Clamp(numItem, 0, NUM_PREMIUMDAILY);
		if (numItem == 0) numItem = 1000;
		return numItem;
	}
	
	/// <summary>
	/// With an empty dateString, builds today plus offsetDay and dailyAddExtra as eight digits
	/// year, month, day, so a day like the 5th of March gives a string ending 0305; otherwise the
	/// given date is trimmed. It returns the first ListDailyCustom entry with an equal Date, or
	/// null when none matches.
	/// </summary>
	public DailyCustomItem FindDailyCustomItem(string dateString, int offsetDay)
	{
		string currentDate = "";
		if (string.IsNullOrEmpty(dateString))
		{		
			System.DateTime today = System.DateTime.Now.AddDays(offsetDay + dailyAddExtra);
			currentDate = today.Year.ToString().PadLeft(4, '0') + today.Month.ToString().PadLeft(2, '0') + today.Day.ToString().PadLeft(2, '0');
		}
		else
		{
			currentDate = dateString.Trim();
		}
		try
		{
			for (int i = 0; i < ListDailyCustom.Count; i++)
			{
				if (ListDailyCustom[i].Date == currentDate)
				{
					return ListDailyCustom[i];
				}
			}
		}
		catch(System.Exception) {}
		return null;
	}	
	
	public string GetTodaysDailyItemString()
	{
		return GetDailyItemString(0);
	}
	
	/// <summary>
	/// A custom daily for that day wins and yields custom-daily followed by its date; otherwise the
	/// result is daily- plus the number padded to three digits, so 7 gives daily-007 and 1234 stays
	/// daily-1234.
	/// </summary>
	public string GetDailyItemString(int offsetDay)
	{
		string item = GetDailyItem(offsetDay).ToString().PadLeft(3, '0');
		DailyCustomItem dateFound = FindDailyCustomItem("", offsetDay);
		if (dateFound != null)
		{
			item = "custom-daily-" + dateFound.Date;
		}
		else
		{
			item = "daily-" + GetDailyItem(offsetDay).ToString().PadLeft(3, '0');	
		}
		return item;
	}
	
	/// <summary>
	/// Returns the premium daily line for the day, loading the asset on first call; an index at or
	/// beyond the line count yields an empty string.
	/// </summary>
	public string GetPremiumDailyItemString(int offsetDay)
	{
		int item = GetPremiumDailyItem(offsetDay);
		if (listPremiumDaily == null)
		{
			PreparePremiumDaily();
		}
		if ((listPremiumDaily != null) && (listPremiumDaily.Length > item))
		{
			return listPremiumDaily[item];
		}
		return "";
	}
	
	/// <summary>
	/// Rebuilds the custom photo group from the files in the custom folder, skipping files whose
	/// names contain -preview or -2x. An item whose ID matches CurrentPackDataItem reuses that
	/// object so the current selection stays attached. A missing or unreadable folder is swallowed
	/// and leaves the group empty.
	/// </summary>
	public void UpdateCustomPhotoGroup()
	{
		CustomPhotoPackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO;	
		CustomPhotoPackDataGroup.ListChildren.Clear();
		try
		{
			string[] files = System.IO.Directory.GetFiles(NorvitiaImagePicker.GetCustomFolder());	
			for (int i = 0; i <= files.GetUpperBound(0); i++)
			{
				string justFileName = System.IO.Path.GetFileNameWithoutExtension(files[i]);
				if (!justFileName.Contains("-preview") && !justFileName.Contains("-2x"))
				{
					PackDataItem pdi = null;
					if ((CurrentPackDataItem != null) && (CurrentPackDataItem.ID == justFileName))
					{
						pdi = CurrentPackDataItem;
					}
					else
					{
						pdi = new PackDataItem(justFileName);
					}
					pdi.Parent = CustomPhotoPackDataGroup;
					pdi.ParentFolder = CustomPhotoPackDataGroup.ID;
					pdi.Load(NorvitiaSave.SaveType.Local);
					CustomPhotoPackDataGroup.ListChildren.Add(pdi);
				}
			}
		}
		catch(System.Exception) {}
		// Comparing y with x gives descending ID order, so the ID that sorts last is listed first.
		CustomPhotoPackDataGroup.ListChildren.Sort
		(
			delegate(PackDataBase x, PackDataBase y) 
			{
				return y.ID.CompareTo(x.ID);
			}
		);	
	}
	
	/// <summary>
	/// Both daily groups are typed DAILY so CreateList gives them the same header as normal groups.
	/// </summary>
	public void UpdateDailyGroup()
	{
		DailyPackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.DAILY;			
		PremiumDailyPackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.DAILY;					
	}	
	
	public void UpdateCustomAddPhotoGroup()
	{
		CustomAddPhotoPackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO_ADD;					
	}	

	/// <summary>
	/// Fills the manage group with all owned packs. SortPuzzles 1 orders them by localized name, 2
	/// orders them by progress percentage ascending with name as tie-break, and any other value
	/// keeps catalogue order. The copy leaves ListAvailablePackData itself unsorted.
	/// </summary>
	public void UpdateManageGroup()
	{
		ManagePackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.MANAGE;
		ManagePackDataGroup.ListChildren.Clear();
		List<PackDataGroup> sortsort = new List<PackDataGroup>(ListAvailablePackData);
		if (Globals.options.SortPuzzles == 1)
		{
			sortsort.Sort
			(
				delegate(PackDataGroup x, PackDataGroup y) 
				{
					string xString = Globals.textManager.GetText("PACK " + x.ID, "");
					string yString = Globals.textManager.GetText("PACK " + y.ID, "");
					return xString.CompareTo(yString);
				}
			);
		}
		else if (Globals.options.SortPuzzles == 2)
		{
			sortsort.Sort
			(
				delegate(PackDataGroup x, PackDataGroup y) 
				{
					int xNum = x.CalculateProgressPercentage();
					int yNum = y.CalculateProgressPercentage();
					int val = xNum.CompareTo(yNum);
					if (val != 0)
					{
						return val;
					}
					else
					{
						string xString = Globals.textManager.GetText("PACK " + x.ID, "");
						string yString = Globals.textManager.GetText("PACK " + y.ID, "");
						return xString.CompareTo(yString);
					}
				}
			);
		}
		for (int i = 0; i < sortsort.Count; i++)
		{
			ManagePackDataGroup.ListChildren.Add(sortsort[i]);
		}	
	}		

	/// <summary>
	/// Re-parents every shop pack under the shop group, so ButtonBack from an unowned pack returns
	/// to the shop view.
	/// </summary>
	public void UpdateShopGroup()
	{
		ShopPackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.SHOP;
		ShopPackDataGroup.ListChildren.Clear();
		for (int i = 0; i < ListShopPackData.Count; i++)
		{
			ListShopPackData[i].Parent = ShopPackDataGroup;
			ListShopPackData[i].ParentFolder = ShopPackDataGroup.ID;
			ShopPackDataGroup.ListChildren.Add(ListShopPackData[i]);
		}		
	}
	
	/// <summary>
	/// Exact string match over the array; a null array counts as not found.
	/// </summary>
	public bool FindItemInStrings(string[] list, string item)
	{
		if (list == null) return false;
		for (int i = 0; i <= list.GetUpperBound(0); i++) if (list[i] == item) return true;
		return false;	
	}
	
	/// <summary>
	/// Returns the index of the first equal value, or -1 when absent or when the array is null.
	/// </summary>
	public int FindItemInInts(int[] list, int item)
	{
		if (list == null) return -1;
		for (int i = 0; i <= list.GetUpperBound(0); i++) if (list[i] == item) return i;
		return -1;	
	}	
	
	public PackDataBase FindItemInPackDataBaseList(List<PackDataBase> list, string id)
	{
		if (list == null) return null;
		for (int i = 0; i < list.Count; i++) if ((list[i] != null) && (list[i].ID == id)) return list[i];
		return null;	
	}
	
	public PackDataGroup FindItemInPackDataGroupList(List<PackDataGroup> list, string id)
	{
		if (list == null) return null;
		for (int i = 0; i < list.Count; i++) if ((list[i] != null) && (list[i].ID == id)) return list[i];
		return null;	
	}
	
	/// <summary>
	/// Searches the shop list before the owned list, so an ID present in both resolves to the shop
	/// entry.
	/// </summary>
	public PackDataGroup FindItemInAnyPackDataGroupList(string id)
	{	
		for (int i = 0; i < ListShopPackData.Count; i++) if ((ListShopPackData[i] != null) && (ListShopPackData[i].ID == id)) return ListShopPackData[i];
		for (int i = 0; i < ListAvailablePackData.Count; i++) if ((ListAvailablePackData[i] != null) && (ListAvailablePackData[i].ID == id)) return ListAvailablePackData[i];
		return null;
	}
	
	public PackDataGroup FindItemInAnyPackDataGroupListCode(string id)
	{	
		for (int i = 0; i < ListShopPackData.Count; i++) if ((ListShopPackData[i] != null) && (ListShopPackData[i].CodeID == id)) return ListShopPackData[i];
		for (int i = 0; i < ListAvailablePackData.Count; i++) if ((ListAvailablePackData[i] != null) && (ListAvailablePackData[i].CodeID == id)) return ListAvailablePackData[i];
		return null;
	}

	public PackDataGroup FindItemInAnyPackDataGroupListNumCode(int numId)
	{	
		for (int i = 0; i < ListShopPackData.Count; i++) if ((ListShopPackData[i] != null) && (ListShopPackData[i].NumID == numId)) return ListShopPackData[i];
		for (int i = 0; i < ListAvailablePackData.Count; i++) if ((ListAvailablePackData[i] != null) && (ListAvailablePackData[i].NumID == numId)) return ListAvailablePackData[i];
		return null;
	}	
	
	/// <summary>
	/// Rebuilds the progress group from the bar-separated InProgress option in a fixed order: the
	/// custom item, daily entries, premium daily entries, custom photos, then items inside packs.
	/// An ID containing custom-daily- also contains daily-, so the daily pass creates it as a daily
	/// item.
	/// </summary>
	public void UpdateProgressGroup()
	{
		ProgressPackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.PROGRESS;
		ProgressPackDataGroup.ListChildren.Clear();
		
		string[] list = Globals.options.InProgress.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
		if (FindItemInStrings(list, ID_CUSTOM))
		{
			ProgressPackDataGroup.ListChildren.Add(CustomPackDataItem);			
		}	
		for (int i = 0; i < ListCreatedDailyProgress.Count; i++)
		{
			PackDataItem item = ListCreatedDailyProgress[i];
			if (item != null)
			{
				// Drops textures of the previous batch so the discarded items do not keep them in
				// memory.
				item.TextureMain = null;
				item.DownloadedTexture = false;
			}
		}
		ListCreatedDailyProgress.Clear();		
		for (int i = 0; i < list.Length; i++)
		{
			if (list[i].Contains("daily-"))
			{
				// Each daily entry gets a new item, parented to the daily group and loaded from
				// local save, so its progress and stars are current.
				PackDataItem pdi = new PackDataItem(list[i]);
				pdi.Parent = DailyPackDataGroup;
				pdi.ParentFolder = DailyPackDataGroup.ID;
				pdi.Load(NorvitiaSave.SaveType.Local);
				ListCreatedDailyProgress.Add(pdi);
				ProgressPackDataGroup.ListChildren.Add(pdi);					
			}
		}
		for (int i = 0; i < list.Length; i++)
		{
			if (list[i].Contains("dailypremium-"))
			{
				PackDataItem pdi = new PackDataItem(list[i]);
				pdi.Parent = PremiumDailyPackDataGroup;
				pdi.ParentFolder = PremiumDailyPackDataGroup.ID;
				pdi.Load(NorvitiaSave.SaveType.Local);
				ListCreatedDailyProgress.Add(pdi);
				ProgressPackDataGroup.ListChildren.Add(pdi);					
			}
		}		
		for (int i = 0; i < list.Length; i++)
		{
			// Only custom photos already listed by UpdateCustomPhotoGroup can be added, so that
			// method must run first, as it does in ShowList.
			if (list[i].Contains("custom-"))
			{
				for (int j = 0; j < CustomPhotoPackDataGroup.ListChildren.Count; j++)
				{
					PackDataBase item = CustomPhotoPackDataGroup.ListChildren[j];
					if ((item != null) && (item is PackDataItem) && (item.ID == list[i]))
					{
						ProgressPackDataGroup.ListChildren.Add(item);					
					}
				}
			}
		}
		for (int i = 0; i < list.Length; i++)
		{
			// Remaining entries name a puzzle inside a pack. The text before the first dash is
			// taken as the group ID, looked up in both catalogues, and the full entry must equal a
			// child's ID; entries with no dash are ignored.
			if ((list[i] != ID_CUSTOM) && (!list[i].Contains("custom-")) && (!list[i].Contains("daily-")))
			{
				string[] ids = list[i].Split(new string[] { "-" }, System.StringSplitOptions.RemoveEmptyEntries);
				if (ids.GetUpperBound(0) >= 1)
				{		
					PackDataGroup pdg = FindItemInAnyPackDataGroupList(ids[0]);
					if (pdg != null)
					{
						PackDataBase item = FindItemInPackDataBaseList(pdg.ListChildren, list[i]);
						if (item != null)
						{	
							ProgressPackDataGroup.ListChildren.Add(item as PackDataItem);	
						}
					}
				}	
			}
		}
	}
	
	/// <summary>
	/// Waits for the asynchronous unload of unused assets before forcing a garbage collection.
	/// </summary>
	private IEnumerator ThreadUnloadResources()
	{			
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}		
	
	/// <summary>
	/// Recreates the daily items each call rather than reusing them. Item i gets the ID for i days
	/// ago, and UpdateSaveID must run before Load so the saved state is read under the new ID.
	/// </summary>
	public void UpdateDailyItem(NorvitiaSave.SaveType saveType)
	{		
		DailyPackDataItems.Clear();
		for (int i = 0; i < NUM_SHOW_LAST_DAILYS; i++) DailyPackDataItems.Add(new PackDataItem(""));
		DailyPackDataGroup.ListChildren.Clear();
		foreach (PackDataItem item in DailyPackDataItems) DailyPackDataGroup.ListChildren.Add(item);
		
		for (int i = 0; i < DailyPackDataItems.Count; i++)
		{
			PackDataItem item = DailyPackDataItems[i];
			if (item != null)
			{
				string id = GetDailyItemString(-i);
				item.Parent = DailyPackDataGroup;
				item.ParentFolder = DailyPackDataGroup.ID;	
				item.ID = id;
				item.UpdateSaveID();				
				item.Load(saveType);
			}
		}		
	}	
	
	/// <summary>
	/// ParentFolder is set to the text before the first dash of the premium line, so it names the
	/// pack the puzzle comes from. ShowList uses it to check ownership, and ShowGameOptions uses it
	/// to label the source.
	/// </summary>
	public void UpdatePremiumDailyItem(NorvitiaSave.SaveType saveType)
	{		
		PremiumDailyPackDataItems.Clear();
		for (int i = 0; i < NUM_SHOW_LAST_PREMIUMDAILYS; i++) PremiumDailyPackDataItems.Add(new PackDataItem(""));
		PremiumDailyPackDataGroup.ListChildren.Clear();
		foreach (PackDataItem item in PremiumDailyPackDataItems) PremiumDailyPackDataGroup.ListChildren.Add(item);
		
		for (int i = 0; i < PremiumDailyPackDataItems.Count; i++)
		{
			PackDataItem item = PremiumDailyPackDataItems[i];
			if (item != null)
			{
				string id = GetPremiumDailyItemString(-i);
				string[] ids = id.Split(new string[] { "-" }, System.StringSplitOptions.RemoveEmptyEntries);
				item.Parent = PremiumDailyPackDataGroup;
				item.ParentFolder = ids[0];	
				item.ID = id;
				item.UpdateSaveID();				
				item.Load(saveType);
			}
		}		
	}		
	
	/// <summary>
	/// Refreshes date-driven and file-driven data before building the list. When today's daily
	/// string differs from PreviousDaily the day has turned, so daily textures are dropped and the
	/// new today item's puzzle and save are cleared. The premium daily's save is cleared only if
	/// its source pack is not owned or is revoked. PreviousDaily is then updated so this happens
	/// once per day change.
	/// </summary>
	public void ShowList(PackDataGroup thePackDataGroup)
	{
		CurrentPackDataGroup = thePackDataGroup;
		
		string CurrentDailyItemString = GetTodaysDailyItemString();
		UpdateDailyItem(NorvitiaSave.SaveType.Local);
		UpdatePremiumDailyItem(NorvitiaSave.SaveType.Local);
		if (Globals.options.PreviousDaily != CurrentDailyItemString)
		{
			for (int i = 0; i < DailyPackDataItems.Count; i++)
			{
				PackDataItem item = DailyPackDataItems[i];
				if (item != null) item.TextureMain = null;
			}
			for (int i = 0; i < PremiumDailyPackDataItems.Count; i++)
			{
				PackDataItem item = PremiumDailyPackDataItems[i];
				if (item != null) item.TextureMain = null;
			}			
			UpdateDailyItem(NorvitiaSave.SaveType.Local);
			UpdatePremiumDailyItem(NorvitiaSave.SaveType.Local);
			if ((DailyPackDataGroup != null) && (DailyPackDataGroup.ListChildren.Count > 0))
			{
				// Index 0 is today's daily, the one that just became new.
				PackDataItem clearItem = (DailyPackDataGroup.ListChildren[0] as PackDataItem);
				clearItem.Clear();
				clearItem.ClearSave();
			}
			if ((PremiumDailyPackDataGroup != null) && (PremiumDailyPackDataGroup.ListChildren.Count > 0))
			{
				PackDataItem clearItemPremiumDaily = (PremiumDailyPackDataGroup.ListChildren[0] as PackDataItem);
				if (clearItemPremiumDaily != null)
				{
					PackDataGroup pdg = FindItemInAnyPackDataGroupList(clearItemPremiumDaily.ParentFolder);
					if (pdg != null)
					{
						if ((!pdg.IsBought) || (pdg.IsRevoked))
						{
							clearItemPremiumDaily.Clear();
							clearItemPremiumDaily.ClearSave();
						}
					}
				}
			}			
		}		
		Globals.options.PreviousDaily = CurrentDailyItemString;
		
		UpdateCustomPhotoGroup();
		UpdateProgressGroup();
		// An empty progress group has nothing to show, so the view falls back to the top level.
		if ((CurrentPackDataGroup != null) && (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS) && (CurrentPackDataGroup.ListChildren.Count == 0))
		{
			CurrentPackDataGroup = null;			
		}
		
		GoButtonPreviewCustom.SetActive(false);
		GoButtonCustomPhoto.SetActive(false);
		GoButtonCustomCamera.SetActive(false);		
		GoSpritePreview.SetActive(true);		
		GoPreviewShadow.SetActive(true);
		GoGameOptions.SetActive(false);
		GoPacksList.SetActive(true);
		GoLabelAllBought.SetActive(false);
		LabelMessage.gameObject.SetActive(false);
		// The back bar appears inside any group except the shop; the game menu bar appears at the
		// top level and in the shop.
		SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive((CurrentPackDataGroup != null) && (CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.SHOP));
		SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive((CurrentPackDataGroup == null) || ((CurrentPackDataGroup != null) && (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.SHOP)));						
		// Routes the shared back-bar click to ButtonBack while the list is shown; ShowGameOptions
		// switches it to ButtonMenuBack.
		SceneMain.Instance.OnPanelBarBackClicked = ButtonBack;

		// A full rebuild always starts with no search filter.
		CreateList("*");
	}
	
	/// <summary>
	/// Rebuilds with the current search text, or the full list when not searching.
	/// </summary>
	public void UpdateSortList(bool isSearching)
	{
		CreateList(isSearching ? TextInput.Text : "*");
	}
	
	/// <summary>
	/// Text input of the my-collection header, assigned whenever AddPackShopGroupHeader spawns a
	/// header; Update polls it for search changes.
	/// </summary>
	Keytk2dUITextInput TextInput;
	
	/// <summary>
	/// Builds the whole visible list for the current group, with search as "*" for everything or as
	/// text matched against localized pack names. Rows are laid out top down by adding heights to
	/// contentLength, and grid tiles are placed by the shared column cursor. The end of the method
	/// sizes the scroll area and restores the scroll position.
	/// </summary>
	private void CreateList(string search)
	{
		ScrollableArea.StopScrolling();
		StartCoroutine(ThreadUnloadResources());
		if (Globals.IsWeb())
		{
			PACK_GROUP_WIDTH = 153.0f;
			PACK_ITEM_WIDTH = 153.0f;
			BAR_WIDTH = 162.0f;
		}
		// Room reserved on screens with a notch, as reported by the notch check.
		float notchOffset = 0.0f;
		if (GuiAnchoriPhoneX.IsiPhoneX())
		{
			notchOffset = 150.0f;
		}
		
		// Float equality, so this applies only when width over height compares exactly equal to
		// 1.5.
		if ((SceneMain.Instance.tk2dCameraGame.ScreenExtents.width / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height) == (15.0f / 10.0f))
		{
			PACK_GROUP_WIDTH = 133.0f;
			PACK_ITEM_WIDTH = 133.0f;
			BAR_WIDTH = 162.0f;
		}
		// Columns that fit beside the side bar, two width units per tile. For example, a width of
		// 2048 with BAR_WIDTH 190 and no notch gives (2048 - 190) / 276 = 6.7, truncated to 6.
		maxColumn = (int)((SceneMain.Instance.tk2dCameraGame.ScreenExtents.width - BAR_WIDTH - notchOffset) / (PACK_ITEM_WIDTH * 2.0f));
		// Never fewer than 3 columns; tiles are narrowed to fit, but maxColumn is not recomputed
		// with the new width.
		if (maxColumn < 3)
		{
			maxColumn = 3;
			PACK_GROUP_WIDTH = 133.0f;
			PACK_ITEM_WIDTH = 133.0f;
			BAR_WIDTH = 162.0f;
		}
		float contentLength = 0.0f;		
		SpawnPool pool = PoolManager.Pools["PoolMain"];
		// During a search the my-collection header survives, so its text input keeps focus while
		// the user types.
		ClearSpawnedItems(search);
		if (CurrentPackDataGroup == null)
		{
			// Top-level tiles need these built-in groups current before they are placed.
			UpdateDailyGroup();
			UpdateShopGroup();
			UpdateManageGroup();
			UpdateCustomAddPhotoGroup();
		}		
		if (CurrentPackDataGroup == null)
		{
			SceneMain.Instance.TheGameMenuBehaviour.CheckActiveButton(SceneMain.Instance.TheGameMenuBehaviour.SpriteButtonPuzzles, SceneMain.Instance.ThePacksBehaviour);
			
			NumItems = 0;
			int currentlyAdded = 0;
			currentColumn = 0;
			// The header is spawned only for the full list; during a search the kept header is
			// counted and its height added so the tiles below it stay in the same place.
			if (search == "*")
			{
				AddPackShopGroupHeader(Globals.textManager.GetText("MY COLLECTION", ""), true, true, pool, ref contentLength, ref currentlyAdded);
			}
			else
			{
				NumItems++;
				contentLength += PACK_SHOP_GROUP_HEADER_HEIGHT;
			}			
			if (search == "*")
			{
				if (ProgressPackDataGroup.ListChildren.Count > 0)
				{
					AddPackGroup(ProgressPackDataGroup, pool, ref contentLength, ref currentlyAdded, false);
				}
				// The premium daily and today's daily are shown as puzzle tiles with fixed label
				// keys, followed by the daily group tile that opens the earlier days.
				if ((PremiumDailyPackDataGroup != null) && (PremiumDailyPackDataGroup.ListChildren.Count > 0))
				{
					AddPackItem(PremiumDailyPackDataGroup, PremiumDailyPackDataGroup.ListChildren[0] as PackDataItem, pool, ref contentLength, ref currentlyAdded, true, false, "pack premiumdaily");			
				}				
				if ((DailyPackDataGroup != null) && (DailyPackDataGroup.ListChildren.Count > 0))
				{
					AddPackItem(DailyPackDataGroup, DailyPackDataGroup.ListChildren[0] as PackDataItem, pool, ref contentLength, ref currentlyAdded, true, false, "pack dailytoday");	
					AddPackGroup(DailyPackDataGroup, pool, ref contentLength, ref currentlyAdded, false);
				}
			}
			// Same ordering rules as UpdateManageGroup, applied to a copy.
			List<PackDataGroup> sortsort = new List<PackDataGroup>(ListAvailablePackData);
			if (Globals.options.SortPuzzles == 1)
			{
				sortsort.Sort
				(
					delegate(PackDataGroup x, PackDataGroup y) 
					{
						string xString = Globals.textManager.GetText("PACK " + x.ID, "");
						string yString = Globals.textManager.GetText("PACK " + y.ID, "");
						return xString.CompareTo(yString);
					}
				);
			}
			else if (Globals.options.SortPuzzles == 2)
			{
				sortsort.Sort
				(
					delegate(PackDataGroup x, PackDataGroup y) 
					{
						int xNum = x.CalculateProgressPercentage();
						int yNum = y.CalculateProgressPercentage();
						int val = xNum.CompareTo(yNum);
						if (val != 0)
						{
							return val;
						}
						else
						{
							string xString = Globals.textManager.GetText("PACK " + x.ID, "");
							string yString = Globals.textManager.GetText("PACK " + y.ID, "");
							return xString.CompareTo(yString);
						}
					}
				);
			}			
			// Search is a case-insensitive substring match on the localized pack name; packs
			// hidden through the manage view are skipped in both modes.
			string lowerSearch = search.ToLower();
			foreach (PackDataGroup group in sortsort)
			{
				if (!group.IsShown) continue;
				bool addIt = false;
				if (search == "*")
				{
					addIt = true;
				}
				else
				{
					if (Globals.textManager.GetText("PACK " + group.ID, "").ToLower().Contains(lowerSearch))
					{
						addIt = true;
					}
				}
				if (addIt)
				{
					AddPackGroup(group, pool, ref contentLength, ref currentlyAdded, false);
				}
			}	
			// The shop, custom photo and manage tiles close the full list. The custom photo tile
			// is left out on web or when custom photos are not offered.
			if (search == "*")
			{
				if (ShopPackDataGroup.ListChildren.Count > 0)
				{
					AddPackGroup(ShopPackDataGroup, pool, ref contentLength, ref currentlyAdded, false);
				}
				if ((!Globals.IsWeb()) && (!Globals.HasNotCustomPhoto()))
				{
					AddPackGroup(CustomPhotoPackDataGroup, pool, ref contentLength, ref currentlyAdded, false);
				}
				AddPackGroup(ManagePackDataGroup, pool, ref contentLength, ref currentlyAdded, false);
			}
		}
		else
		{
			// Opening a group clears its new flag and any new banner.
			if ((CurrentPackDataGroup != null) && (CurrentPackDataGroup.IsNew))
			{
				CurrentPackDataGroup.IsNew = false;
				if (CurrentPackDataGroup.MarkGroup == "new")
				{
					CurrentPackDataGroup.MarkGroup = "";				
				}
				UpdateNewIcon();
			}
			// Moves the opened pack to the end of the bar-separated recent list. For example,
			// a|b|c| with b opened becomes a|c|b|.
			Globals.options.LastOpenedPacks = Globals.options.LastOpenedPacks.Replace(CurrentPackDataGroup.ID + "|", "");
			Globals.options.LastOpenedPacks = Globals.options.LastOpenedPacks + CurrentPackDataGroup.ID + "|";

			string[] lastOpened = Globals.options.LastOpenedPacks.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
			// More than 21 entries means the oldest ones are trimmed: an upper bound of 22 (23
			// entries) removes the first 2. Trimmed packs still in the shop have their cached
			// preview images deleted, numbered from 001 per child.
			if (lastOpened.GetUpperBound(0) > 20)
			{
				for (int i = 0; i < lastOpened.GetUpperBound(0) - 20; i++)
				{
					Globals.options.LastOpenedPacks = Globals.options.LastOpenedPacks.Replace(lastOpened[i] + "|", "");
					PackDataGroup groupFound = FindItemInPackDataGroupList(ListShopPackData, lastOpened[i]);
					if (groupFound != null)
					{
						Globals.Log("Cleaning " + groupFound.ID);
						for (int j = 0; j < groupFound.ListChildren.Count; j++)
						{
							PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/" + groupFound.ID + "/" + groupFound.ID + "-{0:D3}-preview.jpg", j + 1)));
							PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/" + groupFound.ID + "/" + groupFound.ID + "-{0:D3}-preview-2x.jpg", j + 1)));
						}
					}					
				}
			}
			
			PackProgressHeader packProgressHeader = null;
			// NumItems starts at the child count, so tile names continue after the children.
			NumItems = CurrentPackDataGroup.ListChildren.Count;
			int currentlyAdded = 0;
			currentColumn = 0;
			contentLength = 0.0f;
			// Unowned packs get a header with a buy button, and the premium pack gets the larger
			// premium header off web. Owned packs get a plain header with name, puzzle count and
			// progress.
			if ((CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.NORMAL) || (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.DAILY))
			{				
				if (ListShopPackData.Contains(CurrentPackDataGroup))
				{
					if ((!Globals.IsWeb()) && (CurrentPackDataGroup.ID == "premium"))
					{
						AddPackPremiumGroupHeader(CurrentPackDataGroup, true, pool, ref contentLength, ref currentlyAdded);
					}
					else
					{
						AddPackGroupHeader(CurrentPackDataGroup, true, pool, ref contentLength, ref currentlyAdded);
					}
				}
				else
				{
					AddPackHeader(Globals.textManager.GetText("PACK " + CurrentPackDataGroup.ID, ""), pool, ref contentLength, ref currentlyAdded, CurrentPackDataGroup);
				}
			}
			
			if (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS)
			{
				packProgressHeader = AddPackProgressHeader(Globals.textManager.GetText("PACK PROGRESS", ""), pool, ref contentLength, ref currentlyAdded, CurrentPackDataGroup.ListChildren.Count);
			}			
			// The custom photo view puts the add-photo tile first, before the photos.
			if (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
			{
				AddPackHeader(Globals.textManager.GetText("PACK CUSTOM", ""), pool, ref contentLength, ref currentlyAdded, CurrentPackDataGroup);
				AddPackGroup(CustomAddPhotoPackDataGroup, pool, ref contentLength, ref currentlyAdded, false);
			}
			if (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.MANAGE)
			{
				AddPackManageHeader(Globals.textManager.GetText("HEADER MANAGE", ""), pool, ref contentLength, ref currentlyAdded);
			}			
			if (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.SHOP)
			{
				// An empty shop list means everything is owned, so the all-bought label replaces
				// the grid.
				GoLabelAllBought.SetActive(ListShopPackData.Count == 0);	
				SceneMain.Instance.TheGameMenuBehaviour.CheckActiveButton(SceneMain.Instance.TheGameMenuBehaviour.SpriteButtonShop, SceneMain.Instance.ThePacksBehaviour);				
				if (Globals.IsWeb())
				{				
					AddPackPremiumGroupHeader(SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList("premium"), true, pool, ref contentLength, ref currentlyAdded);
				}
				AddFeaturedBar(pool, ref contentLength, ref currentlyAdded);																
				// Offline, a notice is shown unless another message box is already open.
				if ((Application.internetReachability == NetworkReachability.NotReachable) && (SceneMain.Instance.TheMessageBoxBehaviour.CurrentItem == null))
				{
					SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("message no internet shop", ""), Globals.textManager.GetText("OK", ""), "", "");
				}
				
				// Owned packs listed in the online sale option are added back so they appear in
				// the sales section, tracked in saleGroup and shown with the purchased marker. On
				// Google Play, packs whose decimal price is zero are left out.
				List<PackDataBase> tempGroup = new List<PackDataBase>(CurrentPackDataGroup.ListChildren);						
				List<PackDataBase> saleGroup = new List<PackDataBase>();
				if (ListShopPackData.Count >= 1)
				{
					string[] saleItems = OnlineOptions.salepacks.Trim().ToLower().Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < saleItems.GetUpperBound(0) + 1; i++)
					{
		
						PackDataGroup old = FindItemInPackDataGroupList(ListAvailablePackData, saleItems[i].Trim());
						if ((old != null) && (!tempGroup.Contains(old)))
						{
							if (!((NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay) && (old.PriceDecimal == 0)))
							{
								tempGroup.Add(old);
								saleGroup.Add(old);
							}
						}
					}
				}
				// Alphabetical by localized name, so every section lists its packs in the same
				// order.
				tempGroup.Sort
				(
					delegate(PackDataBase x, PackDataBase y) 
					{
						string xString = Globals.textManager.GetText("PACK " + x.ID, "");
						string yString = Globals.textManager.GetText("PACK " + y.ID, "");
						return xString.CompareTo(yString);
					}
				);			
						
				contentLength += LIST_OFFSET;
				bool notFirst = false;
				// Sections follow the comma-separated online order, and a pack can appear in
				// several. It matches a section when its comma-wrapped PackGroup contains the
				// section name and it is not an owned sale pack. The sales section also takes
				// packs marked sale and owned sale packs, and the popular section takes packs
				// marked popular. For example, nature,newest appears under both nature and newest.
				string[] groups = OnlineOptions.packgrouporder.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i <= groups.GetUpperBound(0); i++)
				{
					string group = groups[i];
					bool isSales = group.ToLower() == "sales";
					bool isPopular = group.ToLower() == "popular";
					bool notFirst2 = false;
					for (int j = 0; j < tempGroup.Count; j++)
					{
						PackDataBase thebase = null;
						thebase = tempGroup[j];
						if (thebase != null)
						{
							if (thebase is PackDataGroup)
							{
								PackDataGroup pdg = (thebase as PackDataGroup);								
								if (pdg != null)
								{
									bool isSalesAfterCheckPurchase = (isSales) && (saleGroup.Contains(pdg));																
									if ((("," + pdg.PackGroup + ",").Contains("," + group + ",")) && (!saleGroup.Contains(pdg)) || ((isSales && (pdg.MarkGroup == "sale")) || (isSalesAfterCheckPurchase)) || ((isPopular && (pdg.MarkGroup == "popular"))))
									{
										// A section header is spawned only before its first
										// matching pack. From the second section on, the
										// unfinished last row's height plus PACK_GROUP_EXTRA is
										// added first, because row height is otherwise added only
										// when a tile wraps.
										if (!notFirst2)
										{
											if (notFirst)
											{
												contentLength += PACK_GROUP_HEIGHT;
												contentLength += PACK_GROUP_EXTRA;
											}
											notFirst = true;									
											AddPackShopGroupHeader(Globals.textManager.GetText((isSales ? OnlineOptions.packsalesid : "GROUP " + group), ""), false, false, pool, ref contentLength, ref currentlyAdded);	
										}
										AddPackGroup((thebase as PackDataGroup), pool, ref contentLength, ref currentlyAdded, isSalesAfterCheckPurchase);
										notFirst2 = true;
									}
								}
							}
						}
					}
				}
			}
			else
			{				
				// Items in a pack that is still in the shop have their stars hidden; groups marked
				// hidden are not listed.
				bool showHideOption = ListShopPackData.Contains(CurrentPackDataGroup);
				for (int i = 0; i < CurrentPackDataGroup.ListChildren.Count; i++)
				{
					PackDataBase pdb = CurrentPackDataGroup.ListChildren[i];
					if (pdb != null)
					{
						if ((pdb is PackDataGroup) && ((pdb as PackDataGroup).MarkGroup != "hidden"))
						{
							AddPackGroup((pdb as PackDataGroup), pool, ref contentLength, ref currentlyAdded, false);							
						}
						else if (pdb is PackDataItem)
						{
							AddPackItem(CurrentPackDataGroup, (pdb as PackDataItem), pool, ref contentLength, ref currentlyAdded, false, showHideOption, "");														
						}
					}
				}
			}
			// Edit mode is applied only after all progress tiles exist.
			if (packProgressHeader != null) packProgressHeader.SetEditMode();			
		}		
		
		// Extra bottom padding for the top level and the shop.
		if ((CurrentPackDataGroup == null) || ((CurrentPackDataGroup != null) && (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.SHOP)))
		{
			contentLength += 20.0f;
		}
		
		ScrollableArea.ContentLength = contentLength;
		// The visible length is half the screen height in camera units.
		ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height / 2;	
		
		ScrollableArea.UpdateScrollbarPosition();	
		
		// The wheel step is 35 units as a fraction of content, so a content length of 3500 scrolls
		// 1% per notch.
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 35.0f / ScrollableArea.ContentLength;
		Scrollbar.Value = lastScrollPosition;
		ScrollHelper.FadeInScrollbar(1.5f);
		StartCoroutine(ThreadUnloadResources());
	}

	/// <summary>
	/// Reports no camera for Android 2.x systems and for device models containing KFTT.
	/// </summary>
	public bool IsNotCameraSupported()
	{
		if (SystemInfo.operatingSystem.Contains("Android OS 2.")) return true;
		if (SystemInfo.deviceModel.Contains("KFTT")) return true;
		return false;
	}
		
	/// <summary>
	/// Returns spawned tiles to the pool after clearing their preview and featured texture
	/// references, so unloading can free those textures. When search is not "*", the my-collection
	/// header is kept and becomes the only entry left in SpawnedItems.
	/// </summary>
	public void ClearSpawnedItems(string search)
	{
		SpawnPool pool = PoolManager.Pools["PoolMain"];
        SpawnedItem itemkeep = new SpawnedItem();
		for (int i = 0; i < SpawnedItems.Count; i++)
		{
			SpawnedItem si = SpawnedItems[i];
			if ((search != "*") && (si.trans != null) && (si.trans == transItemMyCollection))
			{
				itemkeep = si;
			}
			else
			{								
				if (si.packBase != null)
				{	
					si.packBase.TextureFeatured = null;
					si.packBase.TexturePreview = null;
					si.packBase.ResetWaiting();
					if ((si.packBase.SpritePreview != null) && (si.packBase.SpritePreview.material != null))
					{
						si.packBase.SpritePreview.material.mainTexture = null;
					}
				}			
				si.packBase = null;
				pool.Despawn(si.trans);
			}
		}
		SpawnedItems.Clear();
		if (search != "*")
		{
			SpawnedItems.Add(itemkeep);
		}
	}
	
	/// <summary>
	/// Number followed by the singular or plural word, for example 1 gives the single form and 36
	/// the plural.
	/// </summary>
	public string GetNumPuzzlesString(int numPuzzles)
	{
		return string.Format("{0} {1}", numPuzzles, Globals.textManager.GetText(numPuzzles == 1 ? "PUZZLE SINGLE" : "PUZZLE MULTIPLE", ""));
	}
	
	/// <summary>
	/// Always adds the top gap, even when there are no featured packs, so the shop sections below
	/// start at the same offset. The bar scrolls horizontally and holds at most MAX_FEATURES tiles.
	/// </summary>
	public void AddFeaturedBar(SpawnPool pool, ref float contentLength, ref int currentlyAdded)
	{
		contentLength += PACK_FEATURED_TOP;
		currentlyAdded = 0;	
		currentColumn = 0;	
		if (ListFeaturedPackData.Count == 0) return;
		
		Transform transformPackFeatured = pool.Spawn(PrefabPackFeatured);
		PackFeatured pf = transformPackFeatured.GetComponent<PackFeatured>();
		SpawnedItems.Add(new SpawnedItem(transformPackFeatured, null));
		pf.trans.parent = TransformListParent; 
		pf.trans.name = "Item-" + NumItems.ToString().PadLeft(3, '0');
		pf.trans.localPosition = new Vector3(0.0f, -contentLength, 0.0f);
		pf.trans.gameObject.SetActive(true);
		NumItems++;
		contentLength += PACK_FEATURED_HEIGHT;	
		
		int innerAdded = 0;		
		foreach (PackDataGroup item in ListFeaturedPackData)
		{
			if (innerAdded < MAX_FEATURES) AddFeaturedGroup(pf, item, pool, ref innerAdded);
		}
		// Two width units per tile, so 6 tiles give 330 * 2 * 6 = 3960.
		pf.ScrollableArea.ContentLength = PACK_FEATURED_GROUP_WIDTH * 2.0f * innerAdded;
		pf.ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.width - 210.0f;
		pf.ScrollableArea.SortChildrenList();
		ScrollableAreaFeatured = pf.ScrollableArea;
		// The first bar built starts at its first tile; later rebuilds start at a random tile.
		if (pf.ScrollableArea.SortedChildren.Count >= 1)
		{
			if (firstFeatureBarCreation)
			{
				firstFeatureBarCreation = false;
				pf.ScrollableArea.SnapScrollToFirstItem();
			}
			else
			{
				pf.ScrollableArea.SnapScrollToItem(Random.Range(0, pf.ScrollableArea.SortedChildren.Count));
			}
		}
	}
	
	/// <summary>
	/// Places a featured tile at x = index * 660 inside the bar. The preview, header and price
	/// start hidden and appear when OnSetTexturePreview or a later download supplies the image.
	/// </summary>
	public void AddFeaturedGroup(PackFeatured pf, PackDataGroup pdg, SpawnPool pool, ref int currentlyAdded)
	{
		Transform transformPackItem = pool.Spawn(PrefabPackFeaturedGroup);
		PackFeaturedGroup pg = transformPackItem.GetComponent<PackFeaturedGroup>();	
		SpawnedItems.Add(new SpawnedItem(transformPackItem, pg));
		pdg.ThePackBaseFeatured = pg;
		pg.ThePackDataBase = pdg;
		pg.ResetWaiting();
		if ((pg.SpritePreview.material == null) || (!pg.hasSetMaterial))
		{
			pg.SpritePreview.material = MaterialPreview;
			pg.SpritePreview.material.name = "Material-Preview-" + Random.Range(0, 1000);
			pg.hasSetMaterial = true;
		}
		bool isShow = false;
		if (pg.GoDownload != null) pg.GoDownload.SetActive(false);
		pg.SpritePreview.material.mainTexture = null;
		pg.SpritePreview.gameObject.SetActive(isShow);
		pg.trans.parent = pf.TransformItems;
		pg.trans.name = "Item-" + currentlyAdded.ToString().PadLeft(3, '0');
		pg.trans.localPosition = new Vector3(currentlyAdded * PACK_FEATURED_GROUP_WIDTH * 2.0f, 0.0f, 0.0f);		
		pdg.FeatureHeader = Globals.textManager.GetText("PACK " + pdg.ID, "");		
		pg.LabelHeader.gameObject.SetActive(isShow);		
		pg.LabelPrice.gameObject.SetActive(isShow);
		pg.OnSetTexturePreview();		
		pg.trans.gameObject.SetActive(true);
		currentlyAdded++;
	}	
	
	/// <summary>
	/// Header for an unowned pack with a buy button. The localized text has # replaced by the sale
	/// price when the pack is marked sale and has one, otherwise by the regular price. When
	/// ShowPrice is off a priceless text is used. On Google Play a zero decimal price gives the
	/// free-download text. Each label's maxChars is set to its text length before Commit so the
	/// whole string is drawn.
	/// </summary>
	public void AddPackGroupHeader(PackDataGroup pdg, bool isPaid, SpawnPool pool, ref float contentLength, ref int currentlyAdded)
	{
		currentlyAdded = 0;
		currentColumn = 0;		
		Transform transformPackGroupHeader = pool.Spawn(PrefabPackGroupHeader);
		PackGroupHeader pgh = transformPackGroupHeader.GetComponent<PackGroupHeader>();
		SpawnedItems.Add(new SpawnedItem(transformPackGroupHeader, null));		
		pgh.ThePackDataGroup = pdg;
		pgh.trans.parent = TransformListParent; 
		pgh.trans.name = "Item-" + currentlyAdded.ToString().PadLeft(3, '0');
		pgh.trans.localPosition = new Vector3(0.0f, -contentLength, 0.0f);
		pgh.trans.gameObject.SetActive(true);
		pgh.LabelHeader.text = Globals.textManager.GetText("PACK " + pdg.ID, "");
		pgh.LabelHeader.maxChars = pgh.LabelHeader.text.Length;
		pgh.LabelHeader.Commit();	
		pgh.LabelInfo.text = GetNumPuzzlesString(pdg.ListChildren.Count);
		pgh.LabelInfo.maxChars = pgh.LabelInfo.text.Length;
		pgh.LabelInfo.Commit();
		if (isPaid)
		{
			if (pdg.ShowPrice)
			{
				if (pdg.MarkGroup == "sale" && (!string.IsNullOrEmpty(pdg.PriceSale)))
				{
					pgh.LabelButtonBuy.text = Globals.textManager.GetText(Globals.IsWeb() ? "UPGRADE" : "BUTTON BUY PACK", "").Replace("#", pdg.PriceSale);
				}
				else
				{
					pgh.LabelButtonBuy.text = Globals.textManager.GetText(Globals.IsWeb() ? "UPGRADE" : "BUTTON BUY PACK", "").Replace("#", pdg.Price);
				}
			}
			else
			{
				pgh.LabelButtonBuy.text = Globals.textManager.GetText(Globals.IsWeb() ? "UPGRADE" : "BUY PACK", "");
			}
			if ((NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay) && (pdg.PriceDecimal == 0))
			{
				pgh.LabelButtonBuy.text = Globals.textManager.GetText("FREE DOWNLOAD", "");
			}
			pgh.LabelButtonBuy.maxChars = pgh.LabelButtonBuy.text.Length;
			pgh.LabelButtonBuy.Commit();
			pgh.GoButtonBuy.SetActive(true);			
		}		
		else
		{
			pgh.GoButtonBuy.SetActive(false);	
		}
		contentLength += PACK_GROUP_HEADER_HEIGHT;
	}			

	/// <summary>
	/// Larger header for the premium pack. The description key gains NO PHOTO when custom photos
	/// are not offered and WEB on web builds, for example DESCRIPTION premium NO PHOTO WEB.
	/// </summary>
	public void AddPackPremiumGroupHeader(PackDataGroup pdg, bool isPaid, SpawnPool pool, ref float contentLength, ref int currentlyAdded)
	{
		currentlyAdded = 0;
		currentColumn = 0;		
		Transform transformPackGroupHeader = pool.Spawn(PrefabPackPremiumGroupHeader);
		PackGroupHeader pgh = transformPackGroupHeader.GetComponent<PackGroupHeader>();
		SpawnedItems.Add(new SpawnedItem(transformPackGroupHeader, null));		
		pgh.ThePackDataGroup = pdg;
		pgh.trans.parent = TransformListParent; 
		pgh.trans.name = "Item-" + currentlyAdded.ToString().PadLeft(3, '0');
		pgh.trans.localPosition = new Vector3(0.0f, -contentLength, 0.0f);
		pgh.trans.gameObject.SetActive(true);
		pgh.LabelHeader.text = Globals.textManager.GetText("HEADER " + pdg.ID, "");
		pgh.LabelHeader.maxChars = pgh.LabelHeader.text.Length;
		pgh.LabelHeader.Commit();	
		
		pgh.LabelDescription.text = Globals.textManager.GetText("DESCRIPTION " + pdg.ID + (Globals.HasNotCustomPhoto() ? " NO PHOTO" : "") + (Globals.IsWeb() ? " WEB" : ""), "");
		pgh.LabelDescription.maxChars = pgh.LabelDescription.text.Length;
		pgh.LabelDescription.Commit();
		
		if (isPaid)
		{
			if (pdg.MarkGroup == "sale" && (!string.IsNullOrEmpty(pdg.PriceSale)))
			{
				pgh.LabelButtonBuy.text = Globals.textManager.GetText(Globals.IsWeb() ? "UPGRADE" : "BUTTON BUY PACK", "").Replace("#", pdg.PriceSale);
			}
			else
			{
				pgh.LabelButtonBuy.text = Globals.textManager.GetText(Globals.IsWeb() ? "UPGRADE" : "BUTTON BUY PACK", "").Replace("#", pdg.Price);
			}
			if ((NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay) && (pdg.PriceDecimal == 0))
			{
				pgh.LabelButtonBuy.text = Globals.textManager.GetText("FREE DOWNLOAD", "");
			}
			pgh.LabelButtonBuy.maxChars = pgh.LabelButtonBuy.text.Length;
			pgh.LabelButtonBuy.Commit();
			pgh.GoButtonBuy.SetActive(true);			
		}		
		else
		{
			pgh.GoButtonBuy.SetActive(false);	
		}
		contentLength += PACK_PREMIUM_GROUP_HEADER_HEIGHT;
	}				
	
	/// <summary>
	/// Returns the header so CreateList can switch it to edit mode after the progress tiles are
	/// placed.
	/// </summary>
	public PackProgressHeader AddPackProgressHeader(string header, SpawnPool pool, ref float contentLength, ref int currentlyAdded, int numChildren)
	{
		currentlyAdded = 0;
		currentColumn = 0;		
		Transform transformPackProgressHeader = pool.Spawn(PrefabPackProgressHeader);
		PackProgressHeader pgh = transformPackProgressHeader.GetComponent<PackProgressHeader>();
		SpawnedItems.Add(new SpawnedItem(transformPackProgressHeader, null));		
		pgh.trans.parent = TransformListParent; 
		pgh.trans.name = "Item-" + currentlyAdded.ToString().PadLeft(3, '0');
		pgh.trans.localPosition = new Vector3(0.0f, -contentLength, 0.0f);
		pgh.trans.gameObject.SetActive(true);
		pgh.LabelHeader.text = header;
		pgh.LabelHeader.maxChars = pgh.LabelHeader.text.Length;
		pgh.LabelHeader.Commit();
		pgh.LabelButtonEdit.text = Globals.textManager.GetText("EDIT", "");
		pgh.LabelInfo.text = GetNumPuzzlesString(numChildren);
		pgh.LabelInfo.maxChars = pgh.LabelInfo.text.Length;
		pgh.LabelInfo.Commit();		
		pgh.GoButtonDeleteAll.SetActive(false);
		contentLength += PACK_PROGRESS_HEADER_HEIGHT;
		return pgh;
	}				
	
	/// <summary>
	/// Plain header for owned packs and special views. The progress label stays empty below 1
	/// percent, so untouched packs show no 0%.
	/// </summary>
	public void AddPackHeader(string text, SpawnPool pool, ref float contentLength, ref int currentlyAdded, PackDataGroup pdg)
	{
		currentlyAdded = 0;
		currentColumn = 0;		
		Transform transformPackHeader = pool.Spawn(PrefabPackHeader);
		PackHeader ph = transformPackHeader.GetComponent<PackHeader>();
		SpawnedItems.Add(new SpawnedItem(transformPackHeader, null));		
		ph.trans.parent = TransformListParent; 
		ph.trans.name = "Item-" + NumItems.ToString().PadLeft(3, '0');
		ph.trans.localPosition = new Vector3(0.0f, -contentLength, 0.0f);
		ph.trans.gameObject.SetActive(true);
		ph.LabelHeader.text = text;
		ph.LabelHeader.maxChars = text.Length;
		ph.LabelHeader.Commit();
		if (pdg != null) 
		{
			ph.LabelInfo.text = GetNumPuzzlesString(pdg.ListChildren.Count);
		}
		else
		{
			ph.LabelInfo.text = "";
		}
		ph.LabelInfo.maxChars = ph.LabelInfo.text.Length;
		ph.LabelInfo.Commit();	
		string percentage = "";
		if (pdg != null) 
		{
			int calc = pdg.CalculateProgressPercentage();
			if (calc >= 1)
			{
				percentage = calc.ToString() + "%";
			}
		}
		ph.LabelProgress.text = percentage;
		ph.LabelProgress.maxChars = percentage.Length;
		ph.LabelProgress.Commit();
		NumItems++;
		contentLength += PACK_HEADER_HEIGHT;
	}				

	/// <summary>
	/// Header above shop sections and the my-collection list. Every call overwrites
	/// transItemMyCollection and TextInput, so they refer to the header spawned most recently. The
	/// input starts hidden and empty, and the cursor tween is rebuilt each time after the previous
	/// one is destroyed.
	/// </summary>
	public void AddPackShopGroupHeader(string text, bool showSearch, bool showSort, SpawnPool pool, ref float contentLength, ref int currentlyAdded)
	{
		currentlyAdded = 0;
		currentColumn = 0;		
		Transform transformPackHeader = pool.Spawn(PrefabPackShopGroupHeader);
		PackHeader ph = transformPackHeader.GetComponent<PackHeader>();
		SpawnedItems.Add(new SpawnedItem(transformPackHeader, null));		
		ph.trans.parent = TransformListParent; 
		ph.trans.name = "Item-" + NumItems.ToString().PadLeft(3, '0');
		ph.trans.localPosition = new Vector3(0.0f, -contentLength, 0.0f);
		ph.trans.gameObject.SetActive(true);
		ph.LabelHeader.text = text;
		ph.LabelHeader.maxChars = text.Length;
		ph.LabelHeader.Commit();
		NumItems++;
		contentLength += PACK_SHOP_GROUP_HEADER_HEIGHT;
		ph.GoButtonSearch.SetActive(showSearch);
		ph.GoButtonSort.SetActive(showSort);
		transItemMyCollection = ph.trans;
		TextInput = ph.TextInput;
		ph.TextInput.transform.gameObject.SetActive(false);
		ph.TextInput.isKey = false;
		ph.TextInput.isName = true;
		ph.TextInput.Text = "";
		ph.TextInput.isSelected = false;
		if (showSort) ph.SetSortSprite();

		if (TweenTextCursor != null) TweenTextCursor.Destroy();
		TweenTextCursor = new KxTweenSequence(ph.LabelTextCursor.gameObject, OnCompleteTweenCursor);
		// Cursor blink: yellow then invisible over 0.5 each, replayed forever by
		// OnCompleteTweenCursor.
		TweenTextCursor.Add(0.01f, KxTweenItem.KXTWEENITEM_TYPE.TEXTCOLOR, Vector3.zero, Color.yellow, 0.5f, KxTween.Linear.EaseNone);		
		TweenTextCursor.Add(0.01f, KxTweenItem.KXTWEENITEM_TYPE.TEXTCOLOR, Vector3.zero, Globals.COLOR_INVISIBLE, 0.5f, KxTween.Linear.EaseNone);
		TweenTextCursor.Play();
	}

	private KxTweenSequence TweenTextCursor;
	/// <summary>
	/// Restarts the blink sequence each time it finishes.
	/// </summary>
	public void OnCompleteTweenCursor()
	{
		TweenTextCursor.Play();
	}
	
	public void AddPackManageHeader(string text, SpawnPool pool, ref float contentLength, ref int currentlyAdded)
	{
		currentlyAdded = 0;
		currentColumn = 0;		
		Transform transformPackHeader = pool.Spawn(PrefabPackManageHeader);
		PackHeader ph = transformPackHeader.GetComponent<PackHeader>();
		SpawnedItems.Add(new SpawnedItem(transformPackHeader, null));		
		ph.trans.parent = TransformListParent; 
		ph.trans.name = "Item-" + NumItems.ToString().PadLeft(3, '0');
		ph.trans.localPosition = new Vector3(0.0f, -contentLength, 0.0f);
		ph.trans.gameObject.SetActive(true);
		ph.LabelHeader.text = text;
		ph.LabelHeader.maxChars = text.Length;
		ph.LabelHeader.Commit();
		NumItems++;
		contentLength += PACK_MANAGE_HEADER_HEIGHT;
	}				

	/// <summary>
	/// Header kept through searches by ClearSpawnedItems.
	/// </summary>
	Transform transItemMyCollection = null;
	
	/// <summary>
	/// Places a puzzle tile in the grid. When the row is full, the item height is added and the
	/// column wraps to 0. offX centres the row: with maxColumn 4 and width 138, column 0 sits at
	/// -414 and column 3 at 414.
	/// </summary>
	public void AddPackItem(PackDataGroup pdg, PackDataItem pdi, SpawnPool pool, ref float contentLength, ref int currentlyAdded, bool isTodayDaily, bool isShopGroup, string textID)
	{
		if (currentColumn >= maxColumn)
		{
			contentLength += PACK_ITEM_HEIGHT;
			currentColumn = 0;
		}
		
		Transform transformPackItem = pool.Spawn(PrefabPackItem);
		float offX = (PACK_ITEM_WIDTH * 2.0f * currentColumn) - (PACK_ITEM_WIDTH * 2.0f * (maxColumn - 1)) / 2.0f;
		PackItem pg = transformPackItem.GetComponent<PackItem>();
		SpawnedItems.Add(new SpawnedItem(transformPackItem, pg));		
		pdi.ThePackBase = pg;
		pg.ThePackDataBase = pdi;
		pg.ResetWaiting();
		if ((pg.SpritePreview.material == null) || (!pg.hasSetMaterial))
		{
			pg.SpritePreview.material = MaterialPreview;
			pg.SpritePreview.material.name = "Material-Preview-" + Random.Range(0, 1000);
			pg.hasSetMaterial = true;
		}		
		pg.SpritePreview.material.mainTexture = null;
		pg.SpritePreview.gameObject.SetActive(false);
		// Stars appear for completed puzzles other than the custom item, and only when the first
		// star was earned. The sprite name is built from the three flags, for example 110 for the
		// first two stars.
		if ((pdi.Completed) && (pdi.ID != ID_CUSTOM))
		{
			if ((!pdi.CompletedStars[0]) && (!pdi.CompletedStars[1]))
			{
				pg.SpriteStars.gameObject.SetActive(false);
			}
			else if ((!pdi.CompletedStars[0]) && (pdi.CompletedStars[1]))
			{
				pg.SpriteStars.gameObject.SetActive(false);
			}
			else
			{
				pg.SpriteStars.SetSprite(string.Format("puzzle-stars-{0}{1}{2}", (pdi.CompletedStars[0] ? 1 : 0), (pdi.CompletedStars[1] ? 1 : 0), (pdi.CompletedStars[2] ? 1 : 0)));
				pg.SpriteStars.gameObject.SetActive(true);
			}
		}
		else
		{
			pg.SpriteStars.gameObject.SetActive(false);
		}
		if (isShopGroup)
		{
			pg.SpriteStars.gameObject.SetActive(false);
		}
		// Progress percentage is read from the s.s.<id>.progress save key, the same key
		// ClearPackDataItemSaveProgress deletes.
		if (pdg.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS)
		{
			string oldSaveID = "s.s." + pdi.ID + ".";
			pg.TextProgress.text = NorvitiaSave.GetInt(oldSaveID + "progress", 0, NorvitiaSave.SaveType.Local, NorvitiaSave.OverwriteWith.CurrentSavetype).ToString() + "%";
			pg.TextProgress.maxChars = pg.TextProgress.text.Length;
			pg.TextProgress.Commit();
			pg.TextProgressShadow.text = pg.TextProgress.text;
			pg.TextProgressShadow.maxChars = pg.TextProgress.text.Length;
			pg.TextProgressShadow.Commit();
			pg.TextProgress.gameObject.SetActive(true);
		}
		else
		{
			pg.TextProgress.gameObject.SetActive(false);
		}
		if (pg.GoDownload != null) pg.GoDownload.SetActive(false);
		pg.GoButtonRotatePuzzle.SetActive(false);
		pg.GoButtonDeletePuzzle.SetActive(false);
		pg.GoButtonDelete.SetActive(false);
		pg.trans.parent = TransformListParent; 
		pg.trans.name = "Item-" + currentlyAdded.ToString().PadLeft(3, '0');
		pg.trans.localPosition = new Vector3(offX, -contentLength, 0.0f);
		pg.trans.gameObject.SetActive(true);
		// Only custom photo puzzles offer delete and rotate buttons.
		if (pdg.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
		{
			pg.GoButtonDeletePuzzle.SetActive(true);
			pg.GoButtonRotatePuzzle.SetActive(true);
		}
		// Today's daily tiles use the given label key; other tiles show the puzzle description
		// only when descriptions are enabled globally.
		if (isTodayDaily)
		{
			pg.LabelHeader.text = Globals.textManager.GetText(textID, "");
			pg.LabelHeader.maxChars = pg.LabelHeader.text.Length;
			pg.LabelHeader.Commit();
			pg.LabelHeader.gameObject.SetActive(true);			
		}
		else if (Globals.PUZZLE_SHOW_DESCRIPTIONS)
		{
			pg.LabelHeader.text = Globals.textPuzzleManager.GetText(pdi.ID, "");			
			pg.LabelHeader.maxChars = pg.LabelHeader.text.Length;
			pg.LabelHeader.Commit();
			pg.LabelHeader.gameObject.SetActive(true);
		}
		else
		{
			pg.LabelHeader.gameObject.SetActive(false);
		}
		currentlyAdded++;
		currentColumn++;				
	}
	
	/// <summary>
	/// Places a pack tile in the grid with the same wrap and centring as AddPackItem but with the
	/// group row height. A pack still flagged new and without a mark gets the new mark, which stays
	/// on its data until the pack is opened.
	/// </summary>
	public void AddPackGroup(PackDataGroup pdg, SpawnPool pool, ref float contentLength, ref int currentlyAdded, bool isOwnedSalesPack)
	{
		if (currentColumn >= maxColumn)
		{
			contentLength += PACK_GROUP_HEIGHT;
			currentColumn = 0;
		}
		
		float offX = (PACK_ITEM_WIDTH * 2.0f * currentColumn) - (PACK_ITEM_WIDTH * 2.0f * (maxColumn - 1)) / 2.0f;	
		Transform transformPackGroup = pool.Spawn(PrefabPackGroup);	
		PackGroup pg = transformPackGroup.GetComponent<PackGroup>();
		SpawnedItems.Add(new SpawnedItem(transformPackGroup, pg));
		pdg.ThePackBase = pg;
		pg.ThePackDataBase = pdg;
		pg.ResetWaiting();
		if ((pg.SpritePreview.material == null) || (!pg.hasSetMaterial))
		{
			pg.SpritePreview.material = MaterialPreview;
			pg.SpritePreview.material.name = "Material-Preview-" + Random.Range(0, 1000);
			pg.hasSetMaterial = true;
		}		
		if (pg.GoDownload != null) pg.GoDownload.SetActive(false);
		pg.SpritePreview.material.mainTexture = null;
		pg.SpritePreview.gameObject.SetActive(false);
		pg.trans.parent = TransformListParent; 
		pg.trans.name = "Item-" + NumItems.ToString().PadLeft(3, '0');
		pg.trans.localPosition = new Vector3(offX, -contentLength, 0.0f);
		pg.trans.gameObject.SetActive(true);
		pg.LabelHeader.text = Globals.textManager.GetText("PACK " + pdg.ID, "");
		pg.LabelHeader.maxChars = pg.LabelHeader.text.Length;
		pg.LabelHeader.Commit();
		pg.GoPurchased.SetActive(isOwnedSalesPack);
		if ((pdg.IsNew) && (string.IsNullOrEmpty(pdg.MarkGroup)))
		{
			pdg.MarkGroup = "new";
		}
		// The banner shows the localized mark, and a sale with a percentage appends it, so sale
		// with 30 becomes the sale text followed by -30%.
		if (!string.IsNullOrEmpty(pdg.MarkGroup))
		{
			pg.LabelBanner.text = Globals.textManager.GetText("group " + pdg.MarkGroup, "");
			if ((pdg.MarkGroup == "sale") && (!string.IsNullOrEmpty(pdg.SalePercentage)))
			{
				pg.LabelBanner.text += " -" + pdg.SalePercentage + "%";
			}			
			pg.LabelBanner.maxChars = pg.LabelBanner.text.Length;
			pg.LabelBanner.Commit();
			if (pdg.MarkGroup == "popular")
			{
				pg.SpriteBanner.color = Color.red;
			}
			else if (pdg.MarkGroup == "sale")
			{
				pg.SpriteBanner.color = Color.blue;
			}
			else if (pdg.MarkGroup == "new")
			{
				pg.SpriteBanner.color = new Color(0, 215, 0);
			}
			else if (pdg.MarkGroup == "free")
			{
				pg.SpriteBanner.color = Color.cyan;
			}
			pg.GoBanner.SetActive(true);
		}
		else
		{
			pg.GoBanner.SetActive(false);	
		}
		// Manage-view visibility rules are applied last so they override the banner set above.
		ShowHidePack(pg, pdg);
		NumItems++;
		currentlyAdded++;
		currentColumn++;				
	}

	/// <summary>
	/// Shows the hidden overlay for packs the user has hidden. In the manage view, the banner is
	/// used only to label hidden packs, so visible packs show none.
	/// </summary>
	public void ShowHidePack(PackGroup pg, PackDataGroup pdg)
	{
		pg.GoSpriteHidden.SetActive(!pdg.IsShown);
		if (CurrentPackDataGroup == ManagePackDataGroup)
		{
			pg.GoBanner.SetActive(false);
			if (!pdg.IsShown)
			{
				pg.LabelBanner.text = Globals.textManager.GetText("hide", "");
				pg.LabelBanner.maxChars = pg.LabelBanner.text.Length;
				pg.LabelBanner.Commit();
				pg.SpriteBanner.color = Color.red;
				pg.GoBanner.SetActive(true);
			}
		}	
	}
	
	/// <summary>
	/// Routes a tile click. Puzzles open when their parent is an owned pack, either daily group or
	/// the custom photo group, or when the progress view is shown. Puzzles inside unowned shop
	/// packs do nothing. Group tiles open that group, toggle visibility in the manage view, or
	/// start the image picker for the add-photo tile.
	/// </summary>
	public void ClickedPackBase(PackBase pb)
	{
		if (pb is PackItem)
		{
			if (pb.ThePackDataBase.Parent != null)
			{
				if (pb.ThePackDataBase.Parent is PackDataGroup)
				{
					PackDataGroup pdg = (pb.ThePackDataBase.Parent as PackDataGroup);
					if (pdg != null)
					{
						if ((ListAvailablePackData.Contains(pdg)) || (pdg == DailyPackDataGroup) || (pdg == PremiumDailyPackDataGroup))
						{
							ShowPuzzle(pb.ThePackDataBase as PackDataItem, pb);
							return;
						}						
					}
					if (pdg == CustomPhotoPackDataGroup)
					{
						ShowPuzzle(pb.ThePackDataBase as PackDataItem, pb);
						return;
					}				
					if ((pdg != null) && ((CurrentPackDataGroup != null) && (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS)))
					{
						ShowPuzzle(pb.ThePackDataBase as PackDataItem, pb);
						return;
					}
				}
			}
			else
			{
				if (pb.ThePackDataBase == CustomPackDataItem)
				{
					ShowPuzzle(pb.ThePackDataBase as PackDataItem, pb);
					return;
				}			
			}
		}
		else if (pb is PackFeaturedGroup)
		{
			// The new list opens at the top, and the old list's position is restored afterwards so
			// that going back returns to it.
			float lastScroll = Scrollbar.Value;
			lastScrollPosition = 0.0f;					
			ShowList(pb.ThePackDataBase as PackDataGroup);	
			lastScrollPosition = lastScroll;
		}
		else if (pb is PackGroup)
		{
			PackDataGroup pdg = (pb.ThePackDataBase as PackDataGroup);
			if (CurrentPackDataGroup == ManagePackDataGroup)
			{
				PackGroup pg = (pb as PackGroup);
				// Toggling only changes the tile; hidden packs have their folders deleted when the
				// manage view is left through ButtonBack.
				pdg.IsShown = !pdg.IsShown;
				ShowHidePack(pg, pdg);						
			}
			else if (pdg == CustomAddPhotoPackDataGroup)
			{
				if (CustomPhotoPackDataGroup != null)
				{
					// At MAX_CUSTOMPHOTOS photos the picker is refused with a message.
					if (CustomPhotoPackDataGroup.ListChildren.Count >= MAX_CUSTOMPHOTOS)
					{ 
						SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, "Max 100 puzzles.", Globals.textManager.GetText("ok", ""), "", "");						
						return;					
					}
					if (SceneMain.Instance.TheNorvitiaImagePicker != null)
					{
						SceneMain.Instance.TheNorvitiaImagePicker.SelectImageAlbum();
					}
				}
			}
			else
			{
				float lastScroll = Scrollbar.Value;
				lastScrollPosition = 0.0f;
				ShowList(pdg);
				lastScrollPosition = lastScroll;
			}
		}
	}

	/// <summary>
	/// From the progress view the puzzle resumes at once, downloading only if its texture is not
	/// yet in memory. Otherwise the group is switched to the matching daily group so the options
	/// view applies daily rules, and the options view opens while the main texture downloads behind
	/// it.
	/// </summary>
	public void ShowPuzzle(PackDataItem pdi, PackBase pb)
	{
		isLoadingGame = false;
        CurrentPackDataItem = pdi;
		// Stored times 100 and truncated, so a value of 0.537 is kept as 53 and restored as 0.53.
		previousScrollbarPosition = (int)(Scrollbar.Value * PACK_GROUP_HEADER_HEIGHT);
		if ((CurrentPackDataGroup != null) && (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS))
		{
			if (CurrentPackDataItem != null)
			{
				if (!CurrentPackDataItem.DownloadedTexture)
				{
					DownloadTextureMain();
				}
			}
			ButtonPlay();
		}
		else
		{
			if (pdi.Parent == DailyPackDataGroup)
			{
				CurrentPackDataGroup = DailyPackDataGroup;
			}
			if (pdi.Parent == PremiumDailyPackDataGroup)
			{
				CurrentPackDataGroup = PremiumDailyPackDataGroup;
			}			
			SetPuzzleOptions();
			ShowGameOptions(pb);
			DownloadTextureMain();
		}
	}
	
	/// <summary>
	/// Copies the saved rotation and size into the controls; nothing happens before options exist.
	/// </summary>
	public void SetPuzzleOptions()
	{
		if (Globals.options != null)
		{
			ToggleRotate.IsOn = Globals.options.LastUsedRotation;
			currentSize = Globals.options.LastUsedPuzzleSize;	
			UpdateNumPiecesText();			
		}
	}

	/// <summary>
	/// Set when the main download fails or is cancelled and cleared at each new attempt; StartGame
	/// uses it to retry.
	/// </summary>
	bool downloadFailedTextureMain = false;
	
	/// <summary>
	/// Starts the main-texture download for CurrentPackDataItem. Success goes to
	/// OnCompleteDownloadPackItem, failure to OnFailedDownloadTextureMain, and progress to the
	/// loading panel.
	/// </summary>
	public void DownloadTextureMain()
	{
		downloadFailedTextureMain = false;
		Globals.packDownloadManager.DownloadItem(CurrentPackDataItem.GetDownloadUrl(false, false), 
			CurrentPackDataItem, 
			null, 
			false, 
			false, 
			false, 
			false,
			false,
			OnCompleteDownloadPackItem, 
			OnFailedDownloadTextureMain, 
			SceneMain.Instance.TheLoadingGameBehaviour.UpdateDownloadStatus,
			null,
			false
		);
	}
	
	/// <summary>
	/// Hides the preview until a texture is given; a texture also stops the waiting spinner.
	/// </summary>
	public void SetPreviewTexture(Texture2D texturePreview)
	{
		MaterialPackPreview.mainTexture = null;
		GoSpritePreview.SetActive(false);
		GoPreviewShadow.SetActive(false);
		if (texturePreview != null)
		{
			MaterialPackPreview.mainTexture = texturePreview;			
			GoSpritePreview.SetActive(true);
			GoPreviewShadow.SetActive(true);				
			TransformWaiting.gameObject.SetActive(false);
			rotateWaiting = false;
		}		
	}
	
	/// <summary>
	/// Switches to the options view. The tile's preview texture is read before ClearSpawnedItems
	/// runs, because that call nulls the tiles' TexturePreview, and the preview would be lost if
	/// the order were swapped.
	/// </summary>
	public void ShowGameOptions(PackBase pb)
	{
		Texture2D texturePreview = (pb != null) ? pb.TexturePreview : null;		
		ClearSpawnedItems("*");
		LoadedShadowTextures.Clear();
		LoadedShadowTexturesNames.Clear();
		StartCoroutine(ThreadUnloadResources());
		SetPreviewTexture(texturePreview);
		
		UpdateGameOptions();	
		Label2ndStar.text = Globals.IsTablet() ? "36+" : "36+";
		Label2ndStar.Commit();
		Label3rdStar.text = Globals.IsTablet() ? "64+" : "64+";
		Label3rdStar.Commit();
		
		// Premium daily puzzles name the pack they come from, looked up through the item's
		// ParentFolder.
		if ((CurrentPackDataGroup == PremiumDailyPackDataGroup) && (CurrentPackDataItem != null))
		{			 
			LabelPremiumPuzzle.text = Globals.textManager.GetText("LABEL FROM PACK", "") + " " + Globals.textManager.GetText("pack " + CurrentPackDataItem.ParentFolder, "") + ".";
			LabelPremiumPuzzle.maxChars = LabelPremiumPuzzle.text.Length;
			LabelPremiumPuzzle.Commit();
			LabelPremiumPuzzle.gameObject.SetActive(true);			
		}
		else
		{
			LabelPremiumPuzzle.gameObject.SetActive(false);						
		}
		
		// Custom dailies take their description from ListDailyCustom by the date after the prefix;
		// other puzzles use the puzzle text table. An empty result hides the label.
		if ((CurrentPackDataGroup != null) && (CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO) && (CurrentPackDataItem != null))
		{
			string txt = "";
			if (CurrentPackDataItem.ID.StartsWith("custom-daily-"))
			{
				DailyCustomItem dateFound = FindDailyCustomItem(CurrentPackDataItem.ID.Replace("custom-daily-", ""), 0);
				if (dateFound != null)
				{
					txt = dateFound.Description;
				}
			}
			else
			{
				txt = Globals.textPuzzleManager.GetText(CurrentPackDataItem.ID, "");
			}
			if (!string.IsNullOrEmpty(txt))
			{
				LabelDescription.text = txt;
				LabelDescription.maxChars = txt.Length;
 				LabelDescription.Commit();				
				LabelDescription.gameObject.SetActive(true);
			}
			else
			{
				LabelDescription.gameObject.SetActive(false);
			}
		}
		else
		{
			LabelDescription.gameObject.SetActive(false);
		}		
		GoPacksList.SetActive(false);
		GoGameOptions.SetActive(true);		
		SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(true);
		SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive(false);						
		SceneMain.Instance.OnPanelBarBackClicked = ButtonMenuBack;
		// Without a preview the spinner runs until SetPreviewTexture or a failure callback stops
		// it. Custom photo puzzles are left as SetPreviewTexture set them.
		if ((CurrentPackDataGroup != null) && (CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO))
		{				
			if (texturePreview == null)
			{
				GoSpritePreview.SetActive(false);
				GoPreviewShadow.SetActive(false);
				TransformWaiting.gameObject.SetActive(true);	
				rotateWaiting = true;
			}
			else
			{
				GoSpritePreview.SetActive(true);
				GoPreviewShadow.SetActive(true);						
				TransformWaiting.gameObject.SetActive(false);
				rotateWaiting = false;
			}	
		}
		// Custom photo puzzles without the upgrade show UPGRADE, and ButtonPlay then opens the
		// premium pack instead of playing.
		LabelButtonPlay.text = Globals.textManager.GetText(IsCustomAndNotUpgraded() ? "UPGRADE" : "PLAY PUZZLE", "");
		LabelButtonPlay.maxChars = LabelButtonPlay.text.Length;
		LabelButtonPlay.Commit();
	}

	/// <summary>
	/// True only in the custom photo group when the KulKar option is off.
	/// </summary>
	public bool IsCustomAndNotUpgraded()
	{
		return (CurrentPackDataGroup != null) && (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO) && (!Globals.options.KulKar);
	}
	
	/// <summary>
	/// Stars depend on pieces per side: 4 or more earns the first, 6 or more the second (36 pieces,
	/// matching the 36+ label), and 8 or more the third (64 pieces).
	/// </summary>
	public bool Get1stStar(int numSize)
	{
		if (!Globals.IsTablet()) return numSize >= 4; else return numSize >= 4;
	}
	
	public bool Get2ndStar(int numSize)
	{
		if (!Globals.IsTablet()) return numSize >= 6; else return numSize >= 6;
	}
	
	public bool Get3rdStar(int numSize, bool rotation)
	{
		if (!Globals.IsTablet()) return numSize >= 8; else return numSize >= 8;
	}

	private void UpdateGameOptions()
	{
		SpriteStars[0].SetSprite(Get1stStar(GetPuzzleSize()) ? STAR_ON : STAR_OFF);
		SpriteStars[1].SetSprite(Get2ndStar(GetPuzzleSize()) ? STAR_ON : STAR_OFF);
		SpriteStars[2].SetSprite(Get3rdStar(GetPuzzleSize(), ToggleRotate.IsOn) ? STAR_ON : STAR_OFF);
		
		LabelSize.text = Globals.textManager.GetText("NUMBER OF PIECES", ":"); 
		LabelSize.maxChars = LabelSize.text.Length;
		LabelSize.Commit();
		
		Texture2D theTexShadow = null;
		string shadowName = string.Format("shadows/{0}-{1}x{1}-shadow" + (Globals.Is2x ? "@2x" : "") + ".png", SceneMain.Instance.GetPieceSetString(Globals.options.PieceSet), GetPuzzleSize());

		int foundIndex = LoadedShadowTexturesNames.IndexOf(shadowName);
		if (foundIndex != -1)
		{
			theTexShadow = LoadedShadowTextures[foundIndex];
		}
		else
		{
			TextAsset txt = Resources.Load(shadowName, typeof (TextAsset)) as TextAsset; 
			if (txt != null)
			{
				theTexShadow = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				theTexShadow.name = shadowName;
				theTexShadow.LoadImage(txt.bytes);
				// No mipmaps, and the CPU-side copy is released once uploaded.
				theTexShadow.Apply(false, true);
				txt = null;
			}
			if (!Globals.IsLowMemoryDevice())
			{
				LoadedShadowTexturesNames.Add(shadowName);
				LoadedShadowTextures.Add(theTexShadow);
			}
		}
		MaterialPackShadow.mainTexture = theTexShadow;
		if (Globals.IsLowMemoryDevice())
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect(); 
		}			
	}

	/// <summary>
	/// Completion callback of the main download. It is ignored once a game is already loading. It
	/// fails if there is no item, no texture, no puzzle object, or a texture of invalid size; the
	/// log letters A to D tell which check failed. On success the texture moves to the puzzle, the
	/// item drops its reference and is marked downloaded, and a showing loading panel is told the
	/// download finished.
	/// </summary>
	void OnCompleteDownloadPackItem(PackDataBase pdb)
	{
		if (isLoadingGame) return;
		if ((pdb != null) && (pdb is PackDataItem))
		{
			CurrentPackDataItem = (pdb as PackDataItem);
		}		
		bool loadIt = false;
		if (CurrentPackDataItem == null)
		{
			LogFailedDownloadTextureMain("A");
			OnFailedDownloadTextureMain();			
			loadIt = true;
			return;
		}
		if (CurrentPackDataItem.TextureMain == null)
		{
			LogFailedDownloadTextureMain("B");
			OnFailedDownloadTextureMain();
			loadIt = true;
		}
		if (SceneMain.Instance.ThePuzzle == null)
		{
			LogFailedDownloadTextureMain("C");
			OnFailedDownloadTextureMain();			
			loadIt = true;
		}
		if (!PackDownloadManager.CheckMainTextureSize(CurrentPackDataItem.TextureMain))
		{
			LogFailedDownloadTextureMain("D");
			OnFailedDownloadTextureMain();
			loadIt = true;
		}
		if (!loadIt)
		{
			SceneMain.Instance.ThePuzzle.TexturePuzzle = CurrentPackDataItem.TextureMain;
			CurrentPackDataItem.TextureMain = null;
			CurrentPackDataItem.DownloadedTexture = true;
			Resources.UnloadUnusedAssets();
			System.GC.Collect(); 
			isLoadingGame = true;
			if (SceneMain.Instance.TheLoadingGameBehaviour.PanelState == PANEL_STATE.SHOWING) SceneMain.Instance.TheLoadingGameBehaviour.DownloadFinished();						
		}
	}
	
	public void LogFailedDownloadTextureMain(string where)
	{
		Globals.Log("Failed Download Texture Main - " + where);
	}
	
	/// <summary>
	/// If the loading panel is up, this panel is shown again with its options so the user is not
	/// left on the loader. The failure message replaces the preview either way.
	/// </summary>
	public void OnFailedDownloadTextureMain()
	{
		downloadFailedTextureMain = true;	
		if (SceneMain.Instance.TheLoadingGameBehaviour.PanelState == PANEL_STATE.SHOWING) 
		{
			Activate(-1.0f);
			SceneMain.Instance.TransformPanelBarGameMenu.SetWithCurrentZ(SceneMain.POSITION_BAR_PANEL_SHOW);
			ShowGameOptions(null);			
		}
		GoSpritePreview.SetActive(false);
		GoPreviewShadow.SetActive(false);
		LabelMessage.text = Globals.textManager.GetText("FAILED DOWNLOAD PUZZLE", "");
		LabelMessage.maxChars = LabelMessage.text.Length;
		LabelMessage.Commit();
		LabelMessage.gameObject.SetActive(true);
		TransformWaiting.gameObject.SetActive(false);
		rotateWaiting = false;
	}
	
	/// <summary>
	/// Like a failure, but without the message; the flag makes the next StartGame download again.
	/// </summary>
	public void CancelDownloadTextureMain()
	{
		downloadFailedTextureMain = true;	
		if (SceneMain.Instance.TheLoadingGameBehaviour.PanelState == PANEL_STATE.SHOWING) 
		{
			Activate(-1.0f);	
			ShowGameOptions(null);			
		}
	}		
	
	/// <summary>
	/// Only stops the spinner; the options view stays usable without a preview.
	/// </summary>
	public void OnFailedDownloadTexturePreview()
	{	
		TransformWaiting.gameObject.SetActive(false);
		rotateWaiting = false;
	}
		
	/// <summary>
	/// Without the upgrade in the custom photo group, the premium pack opens instead. A puzzle
	/// found in InProgress as its ID followed by a bar asks whether to continue or start new; the
	/// progress view always plays directly.
	/// </summary>
	public void ButtonPlay()
	{
		if (IsCustomAndNotUpgraded())
		{
			lastScrollPosition = 0.0f;			
			ShowList(FindItemInAnyPackDataGroupList("premium"));	
			return;
		}
		if ((CurrentPackDataGroup != null) && (CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.PROGRESS))
		{
			if ((CurrentPackDataItem != null) && (Globals.options.InProgress.Contains(CurrentPackDataItem.ID + "|")))
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("message in progress", ""), Globals.textManager.GetText("continue", ""), Globals.textManager.GetText("start new", ""), "", MessageBoxInProgressReply);
			}
			else
			{
				StartGame(false);
			}
		}
		else
		{
			StartGame(false);
		}
	}
	
	/// <summary>
	/// Confirm means continue, so the progress group is set and loading resumes the saved state;
	/// any other answer starts the current group's puzzle fresh.
	/// </summary>
	public void MessageBoxInProgressReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			CurrentPackDataGroup = ProgressPackDataGroup;
		}
		StartGame(false);
	}
	
	/// <summary>
	/// Custom photos skip the download path. After a failed download, an offline non-custom puzzle
	/// shows a message and stops; otherwise the download is retried and loading starts anyway, with
	/// the loader waiting for completion.
	/// </summary>
	public void StartGame(bool isFromStartup)
	{
		if ((CurrentPackDataGroup != null) && (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO))
		{
			if (CurrentPackDataItem != null) CurrentPackDataItem.SetSaveInt(-1); //set up puzzle to start from begin
			OnCompleteDownloadPackItem(CurrentPackDataItem);	//skips downloading			
		}
		if (downloadFailedTextureMain)
		{
			if ((Application.internetReachability == NetworkReachability.NotReachable) && ((CurrentPackDataGroup != null) && (CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)))
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("message no internet puzzle download v2", ""), Globals.textManager.GetText("OK", ""), "", "");
				return;
			}
			else
			{
				DownloadTextureMain();
			}
		}					
		StartLoadingGame(isFromStartup);
	}

	/// <summary>
	/// Saves the chosen size and rotation as the next defaults, hands the group and item to the
	/// puzzle, and activates the loading panel.
	/// </summary>
	public void StartLoadingGame(bool isFromStartup)
	{
		LoadedShadowTextures.Clear();
		LoadedShadowTexturesNames.Clear();
		if ((CurrentPackDataGroup != null) && (CurrentPackDataGroup.IsNew))
		{
			CurrentPackDataGroup.IsNew = false;
			if (CurrentPackDataGroup.MarkGroup == "new")
			{
				CurrentPackDataGroup.MarkGroup = "";				
			}
			UpdateNewIcon();
		}
		Globals.options.LastUsedPuzzleSize = GetPuzzleSize();
		Globals.options.LastUsedRotation = ToggleRotate.IsOn;
		SceneMain.Instance.ThePuzzle.CurrentPackDataGroup = CurrentPackDataGroup;
		SceneMain.Instance.ThePuzzle.CurrentPackDataItem = CurrentPackDataItem;
		SceneMain.Instance.TheLoadingGameBehaviour.isFromStartup = isFromStartup;
		SceneMain.Instance.TheLoadingGameBehaviour.Activate(-1.0f);
	}
	
	/// <summary>
	/// Returns from options to the list. The premium daily is opened from the top level, so leaving
	/// it goes back there at the top. The saved position is applied after ShowList so it overrides
	/// the one ShowList restores.
	/// </summary>
	public void ButtonMenuBack()
	{
		GoPacksList.SetActive(true);
		GoGameOptions.SetActive(false);		
		SceneMain.Instance.OnPanelBarBackClicked = ButtonBack;
		if (CurrentPackDataGroup == PremiumDailyPackDataGroup)
		{
			CurrentPackDataGroup = null;			
			CurrentPackDataItem = null;
			lastScrollPosition = 0.0f;										
		}
		ShowList(CurrentPackDataGroup);		
		if (previousScrollbarPosition != -1)
		{
			// A stored 53 becomes 0.53.
			Scrollbar.Value = previousScrollbarPosition / PACK_GROUP_HEADER_HEIGHT;
			previousScrollbarPosition = -1;
		}		
	}
	
	/// <summary>
	/// Moves to the next listed size, stopping at the last: 5 becomes 6, and 25 stays 25.
	/// </summary>
	public void ButtonPiecesPlus()
	{
		int foundIndex = FindItemInInts(PUZZLE_SIZE, currentSize);
		if (foundIndex != -1)
		{
			if (foundIndex < PUZZLE_SIZE.GetUpperBound(0)) foundIndex++;
			currentSize = PUZZLE_SIZE[foundIndex];
		}
		UpdateNumPiecesText();
		UpdateGameOptions();
	}
	
	/// <summary>
	/// Moves to the previous listed size, stopping at the first: 5 becomes 4, and 2 stays 2.
	/// </summary>
	public void ButtonPiecesMinus()
	{
		int foundIndex = FindItemInInts(PUZZLE_SIZE, currentSize);
		if (foundIndex != -1)
		{
			if (foundIndex > 0) foundIndex--;
			currentSize = PUZZLE_SIZE[foundIndex];
		}
		UpdateNumPiecesText();
		UpdateGameOptions();
	}

	private void UpdateNumPiecesText()
	{
		// Piece count is the square of pieces per side, so 13 shows 169.
		LabelNumPieces.text = (currentSize * currentSize).ToString();
		LabelNumPieces.Commit();		
	}
	
	/// <summary>
	/// Back handling in priority order: the custom photo options go back to the photo list, other
	/// options go back to their list, and the shop returns to the game menu. Inside a group the
	/// parent is shown; at the top level the game menu opens.
	/// </summary>
	public void ButtonGoBack()
	{
		if ((GoGameOptions.activeInHierarchy && (CurrentPackDataGroup != null) && (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)))
		{ 
			ButtonBack();
			return;
		}
		if (GoGameOptions.activeInHierarchy)
		{ 
			ButtonMenuBack();	
			return;
		}
		if ((CurrentPackDataGroup != null) && (CurrentPackDataGroup == ShopPackDataGroup))
		{ 
			CurrentPackDataGroup = null;
			CurrentPackDataItem = null;
			SceneMain.Instance.TheGameMenuBehaviour.Activate(-1.0f);
			return;
		}
		if (CurrentPackDataGroup != null)
		{
			ButtonBack();
		}
		else
		{ 
			SceneMain.Instance.TheGameMenuBehaviour.Activate(-1.0f);
		}
	}
	
	/// <summary>
	/// Clears the search, resetting the scroll only if a search was active, and leaves edit mode.
	/// Leaving the manage view deletes the folders of hidden packs. The custom item releases its
	/// texture. From custom photo options the photo list reopens at the top; otherwise the parent
	/// group or the top level is shown.
	/// </summary>
	public void ButtonBack()
	{	
		if (TextInput != null)
		{
			TextInput.Text = "";
		}
		if (!string.IsNullOrEmpty(previousSearch))
		{
			lastScrollPosition = 0;
		}
		previousSearch = "";	
		progressEditMode = false;		
		SceneMain.Instance.TheBuyBehaviour.StopWaiting();
		if ((CurrentPackDataGroup != null) && (CurrentPackDataGroup == ManagePackDataGroup))
		{
			DeleteHiddenPuzzles();
		}
		if (CustomPackDataItem != null) 
		{
			CustomPackDataItem.TextureMain = null;
			CustomPackDataItem.DownloadedTexture = false;
		}			
		if (GoGameOptions.activeInHierarchy && (CurrentPackDataGroup == CustomPhotoPackDataGroup))
		{ 
			lastScrollPosition = 0.0f;
			ShowList(CustomPhotoPackDataGroup);				
		}
		else if ((CurrentPackDataGroup != null) && (CurrentPackDataGroup.Parent != null) && (CurrentPackDataGroup.Parent is PackDataGroup))
		{
			ShowList(CurrentPackDataGroup.Parent as PackDataGroup);
		}
		else
		{		
			ShowList(null);
		}
	}
	
	/// <summary>
	/// Deletes the downloaded folders of owned packs the user has hidden; only ButtonBack calls it
	/// on leaving the manage view.
	/// </summary>
	public void DeleteHiddenPuzzles()
	{
		for (int i = 0; i < ListAvailablePackData.Count; i++) 
		{
			PackDataGroup pdg = ListAvailablePackData[i];
			if (pdg != null) 
			{
				if (!pdg.IsShown)
				{
					pdg.DeleteFolder();
				}
			}
		}
	}
	
	/// <summary>
	/// Rotation affects only the star and shadow refresh done by UpdateGameOptions.
	/// </summary>
	public void OnToggleRotation()
	{
		UpdateGameOptions();
	}
	
	public int GetPuzzleSize()
	{
		return currentSize;
	}

	/// <summary>
	/// True when y lies within the screen extended by three quarters of its height above and below.
	/// For example, yMin 0 and yMax 768 accept -576 to 1344.
	/// </summary>
	public bool CheckLoadTexturePosition(Vector3 pos)
	{
	   if ((pos.y >= SceneMain.Instance.tk2dCameraGame.ScreenExtents.yMin - (SceneMain.Instance.tk2dCameraGame.ScreenExtents.height * 0.75f)) && (pos.y <= SceneMain.Instance.tk2dCameraGame.ScreenExtents.yMax + SceneMain.Instance.tk2dCameraGame.ScreenExtents.height * 0.75f)) 
	   {
		   return true;
	   }
	   return false;
	}	
	
	/// <summary>
	/// Finds the tracking entry for a tile by reference; null when the tile was never tracked.
	/// </summary>
	public TexturePreviewLoad FindTexturePreviewLoadItem(PackBase checkPb)
	{
		for (int i = 0; i < ListLoadedTexturePreview.Count; i++)
		{
			TexturePreviewLoad tpl = ListLoadedTexturePreview[i];
			if ((tpl != null) && (tpl.packBase != null) && (tpl.packBase == checkPb))
			{
				return tpl;					
			}
		}
		return null;			
	}
	
	/// <summary>
	/// Hides the tile's preview and drops its texture references so the textures can be unloaded.
	/// </summary>
	public void UnloadTexturePreviewLoad(TexturePreviewLoad theTpl)
	{
		if (theTpl == null) return;
		if (theTpl.packBase != null)
		{
			theTpl.packBase.SpritePreview.gameObject.SetActive(false);
			if (theTpl.packBase.SpritePreview.material != null) theTpl.packBase.SpritePreview.material.mainTexture = null;
		}
		theTpl.packBase.ResetWaiting();
		theTpl.packBase.TexturePreview = null;						
		theTpl.packBase.TextureFeatured = null;
	}	
	
	/// <summary>
	/// At the NUM_PREVIEW_LOAD limit, tracked entries with a null tile are dropped, and the first
	/// one that is inactive or outside the loading band is unloaded, after which the scan stops. So
	/// at most one live preview is evicted per call. Every NUM_UNLOAD_LIMIT calls an asset unload
	/// runs. The tile is then tracked and its preview download started.
	/// </summary>
	public void LoadTexturePreview(PackDataBase packDataBase, PackBase packBase, bool isFeatured, System.Action onFailed, System.Action<float> onDownloadUpdate)
	{	
		List<TexturePreviewLoad> listRemove = new List<TexturePreviewLoad>();
		if (ListLoadedTexturePreview.Count >= NUM_PREVIEW_LOAD)
		{
			for (int i = 0; i < ListLoadedTexturePreview.Count; i++)
			{
				TexturePreviewLoad tpl = ListLoadedTexturePreview[i];
				if (tpl != null)
				{
					if (tpl.packBase != null)
					{
						bool canUnload = false;
						if ((!tpl.packBase.gameObject.activeInHierarchy) || (!CheckLoadTexturePosition(tpl.packBase.trans.position)))
						{
							canUnload = true;
						}
						if (canUnload)
						{
							UnloadTexturePreviewLoad(tpl);
							listRemove.Add(tpl);
							break;
						}
					}
					else
					{
						listRemove.Add(tpl);
					}
				}					
			}
		}
		for (int i = 0; i < listRemove.Count; i++)
		{
			ListLoadedTexturePreview.Remove(listRemove[i]);
		}
		
		unloadCounter++;
		if (unloadCounter >= NUM_UNLOAD_LIMIT)
		{
			unloadCounter = 0;
			StartCoroutine(ThreadUnloadResources());					
		}
		
		TexturePreviewLoad tplLoad = new TexturePreviewLoad();
		tplLoad.packBase = packBase;
		ListLoadedTexturePreview.Add(tplLoad);
		packBase.StartWaitingForTexture();				
		Globals.packDownloadManager.DownloadItem(packDataBase.GetDownloadUrl(true, isFeatured), packDataBase, packBase, true, isFeatured, false, false, false, null, onFailed, onDownloadUpdate, null, false);		
	}
	
	/// <summary>
	/// Adds the rate pack only after the player has rated. It is placed right after the sample
	/// pack, or at the end if there is none, and loads saved state unless it is being added as new.
	/// </summary>
	public void AddRatePack(bool setIsNew)
	{
		if (Globals.options.DidRate)
		{
			int idxFound = -1;
			PackDataGroup sampleGroup = FindItemInAnyPackDataGroupList("sample");
			if (sampleGroup != null)
			{
				idxFound = ListAvailablePackData.IndexOf(sampleGroup);
			}
			PackDataGroup newgroup = new PackDataGroup("rate", "sm", (-1), "FREE", NUM_RATE, setIsNew, "free");
			if (idxFound != -1)
			{
				ListAvailablePackData.Insert(idxFound + 1, newgroup);
			}
			else
			{
				ListAvailablePackData.Add(newgroup);
			}
			if (!setIsNew)
			{
				newgroup.Load(NorvitiaSave.SaveType.Local);
			}
		}
	}
	
	/// <summary>
	/// Adds the secret pack once found, placed after the rate pack if present, else after the
	/// sample pack, else at the end.
	/// </summary>
	public void AddSecretPack(bool setIsNew)
	{
		if (Globals.options.foundSecret)
		{
			int idxFound = -1;
			PackDataGroup sampleGroup = FindItemInAnyPackDataGroupList("sample");
			PackDataGroup rateGroup = FindItemInAnyPackDataGroupList("rate");
			if (rateGroup != null)
			{
				idxFound = ListAvailablePackData.IndexOf(rateGroup);
			}
			else if (sampleGroup != null)
			{
				idxFound = ListAvailablePackData.IndexOf(sampleGroup);
			}
			PackDataGroup newgroup = new PackDataGroup("secret", "ka", (-1), "FREE", NUM_SECRET, setIsNew, "free");
			if (idxFound != -1)
			{
				ListAvailablePackData.Insert(idxFound + 1, newgroup);
			}
			else
			{
				ListAvailablePackData.Add(newgroup);
			}
			if (!setIsNew)
			{
				newgroup.Load(NorvitiaSave.SaveType.Local);
			}
		}
	}
	
	/// <summary>
	/// Resets both catalogues. The third constructor argument is -1 for free packs and a descending
	/// number for shop packs, which FindItemInAnyPackDataGroupListNumCode matches. The last
	/// argument is a comma-separated list such as nature,newest. ProcessTextFilePackOrder may
	/// reorder the shop list later, and UpdateAvailablePacks moves owned packs out of it.
	/// </summary>
	public void CreatePacks()
	{
        // Default price string for shop packs; ProcessTextFilePacks may replace it on PC for sale
        // packs.
        string defPrice = "$3.99";
		ListAvailablePackData.Clear();
		ListAvailablePackData.Add(new PackDataGroup("sample", "za", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("greatnature", "zb", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("greatnature2", "qr", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("greatnature3", "qx", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("wildanimals", "zw", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("wildanimals2", "qh", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("wildanimals3", "jb", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("inspiration", "zc", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("inspiration2", "qp", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("desert", "zd", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("desert2", "qs", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("waterfalls", "zv", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("waterfalls2", "qm", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("urbancity", "zf", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("urbancity2", "qj", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("urbancity3", "qy", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("vistas", "zx", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("vistas2", "qn", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("cutepets", "zr", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("cutepets2", "qi", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("cutepets3", "ja", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("wilderness", "zz", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("wilderness2", "qq", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("statues", "zt", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("beautifulnature", "zp", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("beautifulnature2", "qt", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("tropicalvacation", "qc", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("springvacation", "qd", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("summervacation", "qe", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("autumnvacation", "qf", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("wintervacation", "qg", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("aviation", "qa", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("aviation2", "ql", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("stainedglass", "zs", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("school", "qb", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("carnival", "zq", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("variety", "ze", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("variety2", "qu", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("transportation", "zu", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("transportation2", "qk", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("airballoon", "zg", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("airballoon2", "qv", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("lighthouses", "zh", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("lighthouses2", "qw", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("windmills", "zi", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("windmills2", "qz", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("wildwest", "zj", (-1), "FREE", 18, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("flagsafrica", "zk", (-1), "FREE", 9 * 6, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("flagsamericas", "zl", (-1), "FREE", 9 * 4, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("flagsasia", "zm", (-1), "FREE", 9 * 4 + 7, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("flagseurope", "zn", (-1), "FREE", 9 * 5 + 5, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("flagsoceania", "zo", (-1), "FREE", 14, false, "free"));
		ListAvailablePackData.Add(new PackDataGroup("flagsusstates", "zy", (-1), "FREE", 9 * 6 + 2, false, "free"));		
		ListShopPackData.Clear();
		//NEW FIRST
		ListShopPackData.Add(new PackDataGroup("premium", "pm", 1, defPrice, 9 * 4 + 6, false, "various"));
		ListShopPackData.Add(new PackDataGroup("lakes4", "pq", 322, defPrice, 9 * 4, true, "nature,newest"));
		ListShopPackData.Add(new PackDataGroup("adventure4", "pp", 321, defPrice, 9 * 4, true, "travel,newest"));
		ListShopPackData.Add(new PackDataGroup("mountains4", "po", 320, defPrice, 9 * 4, true, "nature,newest"));
		ListShopPackData.Add(new PackDataGroup("fishing3", "pl", 319, defPrice, 9 * 4, true, "hobbies,newest"));
		ListShopPackData.Add(new PackDataGroup("indonesia", "pk", 318, defPrice, 9 * 4, true, "geography,newest"));
		ListShopPackData.Add(new PackDataGroup("illinois", "pj", 317, defPrice, 9 * 4, true, "geography,newest"));
		ListShopPackData.Add(new PackDataGroup("handcraft3", "pi", 316, defPrice, 9 * 4, true, "hobbies,newest"));
		ListShopPackData.Add(new PackDataGroup("cuisine", "ph", 315, defPrice, 9 * 4, true, "cuisine,newest"));
		ListShopPackData.Add(new PackDataGroup("exploration4", "pg", 314, defPrice, 9 * 4, true, "travel,newest"));
		ListShopPackData.Add(new PackDataGroup("vibrantcolors4", "pf", 313, defPrice, 9 * 4, true, "colorful,newest"));
		ListShopPackData.Add(new PackDataGroup("babyanimals4", "pd", 312, defPrice, 9 * 4, true, "animals,newest"));
		ListShopPackData.Add(new PackDataGroup("birds4", "pb", 311, defPrice, 9 * 4, true, "animals,newest"));
		ListShopPackData.Add(new PackDataGroup("exploration3", "rz", 310, defPrice, 9 * 4, true, "travel,newest"));
		ListShopPackData.Add(new PackDataGroup("vibrantcolors3", "ry", 309, defPrice, 9 * 4, true, "colorful,newest"));
		ListShopPackData.Add(new PackDataGroup("farming4", "rx", 308, defPrice, 9 * 4, true, "nature,newest"));
		ListShopPackData.Add(new PackDataGroup("aerial4", "rw", 307, defPrice, 9 * 4, true, "various,newest"));
		ListShopPackData.Add(new PackDataGroup("wildflowers2", "rv", 306, defPrice, 9 * 4, true, "flowers,newest"));
		ListShopPackData.Add(new PackDataGroup("trains2", "rt", 305, defPrice, 9 * 4, true, "various,newest"));
		ListShopPackData.Add(new PackDataGroup("sunsets2", "rs", 304, defPrice, 9 * 4, true, "nature,newest"));
		ListShopPackData.Add(new PackDataGroup("fishing2", "rr", 303, defPrice, 9 * 4, true, "hobbies,newest"));
		ListShopPackData.Add(new PackDataGroup("thailand2", "rq", 302, defPrice, 9 * 4, true, "geography,newest"));
		ListShopPackData.Add(new PackDataGroup("sports3", "rp", 301, defPrice, 9 * 4, true, "hobbies,newest"));
		ListShopPackData.Add(new PackDataGroup("handcraft2", "ro", 300, defPrice, 9 * 4, true, "hobbies,newest"));
		ListShopPackData.Add(new PackDataGroup("coffee3", "rn", 299, defPrice, 9 * 4, true, "cuisine,newest"));
		ListShopPackData.Add(new PackDataGroup("exploration2", "rm", 298, defPrice, 9 * 4, true, "travel,newest"));
		ListShopPackData.Add(new PackDataGroup("backpacking2", "rl", 297, defPrice, 9 * 4, true, "travel,newest"));
		ListShopPackData.Add(new PackDataGroup("tools2", "rk", 296, defPrice, 9 * 4, true, "various,newest"));
		ListShopPackData.Add(new PackDataGroup("music2", "rj", 295, defPrice, 9 * 4, true, "hobbies,newest"));
		ListShopPackData.Add(new PackDataGroup("england2", "ri", 294, defPrice, 9 * 4, true, "geography,newest"));
		ListShopPackData.Add(new PackDataGroup("desserts3", "rh", 293, defPrice, 9 * 4, true, "cuisine,newest"));
		ListShopPackData.Add(new PackDataGroup("sports2", "rg", 292, defPrice, 9 * 4, true, "hobbies,newest"));
		ListShopPackData.Add(new PackDataGroup("tools", "rf", 291, defPrice, 9 * 4, true, "various,newest"));
		ListShopPackData.Add(new PackDataGroup("coffee2", "re", 290, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("vibrantcolors2", "rd", 289, defPrice, 9 * 4, false, "colorful"));
		ListShopPackData.Add(new PackDataGroup("desserts2", "rc", 288, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("mexico2", "rb", 287, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("safari3", "ra", 286, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("machines2", "sz", 285, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("halloween2", "sx", 284, defPrice, 9 * 4, false, "celebrations"));
		ListShopPackData.Add(new PackDataGroup("brazil2", "st", 283, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("countryside3", "sq", 282, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("jungle3", "sk", 281, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("roadtrip3", "sa", 280, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("travel3", "tz", 279, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("stunninglandscapes3", "ty", 278, defPrice, 9 * 4, false, "epicnature"));
		ListShopPackData.Add(new PackDataGroup("vibrantcolors", "tx", 277, defPrice, 9 * 4, false, "colorful"));
		ListShopPackData.Add(new PackDataGroup("adventure3", "tw", 276, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("aerial3", "tu", 275, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("stunninglandscapes2", "tt", 274, defPrice, 9 * 4, false, "epicnature"));
		ListShopPackData.Add(new PackDataGroup("roadtrip2", "ts", 273, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("zen3", "tq", 272, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("pennsylvania", "to", 271, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("ukraine", "tm", 270, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("buildings2", "tl", 269, defPrice, 9 * 4, false, "cityscapes"));
		ListShopPackData.Add(new PackDataGroup("dogs4", "tk", 268, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("cats4", "tj", 267, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("countryside2", "tg", 266, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("japan2", "tf", 265, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("buildings", "te", 264, defPrice, 9 * 4, false, "cityscapes"));
		ListShopPackData.Add(new PackDataGroup("cartoons3", "td", 263, defPrice, 9 * 4, false, "kids"));
		ListShopPackData.Add(new PackDataGroup("magicalnature3", "tc", 262, defPrice, 9 * 4, false, "epicnature"));
		ListShopPackData.Add(new PackDataGroup("powernature3", "tb", 261, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("interiors3", "ta", 260, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("forests3", "uy", 259, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("farming3", "ux", 258, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("idaho", "uw", 257, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("colorfulanimals3", "uv", 256, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("complex4", "uu", 255, defPrice, 9 * 4, false, "colorful"));
		ListShopPackData.Add(new PackDataGroup("surreal", "ut", 254, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("zen2", "ur", 253, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("sailing3", "uq", 252, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("louisiana", "uo", 251, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("safari2", "um", 250, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("mist3", "ul", 249, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("russia2", "uk", 248, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("nevada", "uj", 247, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("aerial2", "ui", 246, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("desserts", "uh", 245, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("epiclandscapes3", "ug", 244, defPrice, 9 * 4, false, "epicnature"));
		ListShopPackData.Add(new PackDataGroup("tropicaldreams", "uf", 243, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("interiors2", "ue", 242, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("india2", "ud", 241, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("china2", "uc", 240, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("cartoons2", "ub", 239, defPrice, 9 * 4, false, "kids"));
		ListShopPackData.Add(new PackDataGroup("colorfulanimals2", "vz", 238, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("sailing2", "vy", 237, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("vegetables3", "vx", 236, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("europe3", "vv", 235, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("asia3", "vu", 234, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("famouspaintings4", "vw", 233, defPrice, 9 * 4, false, "art"));
		ListShopPackData.Add(new PackDataGroup("famouspaintings3", "vs", 232, defPrice, 9 * 4, false, "art"));
		ListShopPackData.Add(new PackDataGroup("cuteanimals3", "vr", 231, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("travel2", "vq", 230, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("paradise3", "vp", 229, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("africa3", "vo", 228, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("australia2", "vn", 227, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("europe2", "vm", 226, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("arizona", "vl", 225, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("vintage3", "vk", 224, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("cartoons", "vj", 223, defPrice, 9 * 4, false, "kids"));
		ListShopPackData.Add(new PackDataGroup("horses3", "vi", 222, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("epiclandscapes2", "vh", 221, defPrice, 9 * 4, false, "epicnature"));
		ListShopPackData.Add(new PackDataGroup("winterdreams", "vf", 220, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("summerdreams", "ve", 219, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("fjords", "vd", 218, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("montana", "vc", 217, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("portugal", "vb", 216, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("vegetables2", "va", 215, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("beachlife", "wz", 214, defPrice, 9 * 4, false, "seascapes"));
		ListShopPackData.Add(new PackDataGroup("tropicalanimals3", "wy", 213, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("colorfulanimals", "wx", 212, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("horses2", "ww", 211, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("gardening3", "wv", 210, defPrice, 9 * 4, false, "hobbies"));
		ListShopPackData.Add(new PackDataGroup("christmas3", "wu", 209, defPrice, 9 * 4, false, "celebrations"));
		ListShopPackData.Add(new PackDataGroup("summer3", "wt", 208, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("spring3", "wr", 207, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("winter3", "wq", 206, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("autumn3", "wp", 205, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("forests2", "wm", 204, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("colorado", "wk", 203, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("complex3", "wj", 202, defPrice, 9 * 4, false, "colorful"));
		ListShopPackData.Add(new PackDataGroup("babyanimals3", "wg", 201, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("wales", "wf", 200, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("bridges", "we", 199, defPrice, 9 * 4, false, "cityscapes"));
		ListShopPackData.Add(new PackDataGroup("architecture", "wd", 198, defPrice, 9 * 4, false, "cityscapes"));
		ListShopPackData.Add(new PackDataGroup("machines", "wc", 197, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("stilllife3", "wb", 196, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("washingtondc", "wa", 195, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("wildlife3", "yz", 194, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("pets3", "yy", 193, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("vegetables", "yx", 192, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("aerial", "yw", 191, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("summerfun", "yv", 190, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("winterfun", "yu", 189, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("morningtime", "yt", 188, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("scrambledwords", "ys", 187, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("austria", "yr", 186, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("epiclandscapes", "yq", 185, defPrice, 9 * 4, false, "epicnature"));
		ListShopPackData.Add(new PackDataGroup("stunninglandscapes", "yp", 184, defPrice, 9 * 4, false, "epicnature"));
		ListShopPackData.Add(new PackDataGroup("switzerland", "yo", 183, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("vintage2", "yn", 182, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("space3", "ym", 181, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("interiors", "yl", 180, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("roadtrip", "yk", 179, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("famouslandmarks", "yj", 178, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("wildlife2", "yi", 177, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("antiquities2", "yh", 176, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("zen", "yg", 175, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("exploration", "yf", 174, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("wildflowers", "ye", 173, defPrice, 9 * 4, false, "flowers"));
		ListShopPackData.Add(new PackDataGroup("paradise2", "yd", 172, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("sealife3", "yc", 171, defPrice, 9 * 4, false, "seascapes"));
		ListShopPackData.Add(new PackDataGroup("caribbean", "yb", 170, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("texas", "ya", 169, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("gardening2", "xz", 168, defPrice, 9 * 4, false, "hobbies"));
		ListShopPackData.Add(new PackDataGroup("complex2", "xy", 167, defPrice, 9 * 4, false, "colorful"));
		ListShopPackData.Add(new PackDataGroup("beaches3", "xx", 166, defPrice, 9 * 4, false, "seascapes"));
		ListShopPackData.Add(new PackDataGroup("dogs3", "xw", 165, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("cats3", "xv", 164, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("powernature2", "xu", 163, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("farming2", "xt", 162, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("adventure2", "xs", 161, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("tropicalanimals2", "xr", 160, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("philippines", "xq", 159, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("magicalnature2", "xp", 158, defPrice, 9 * 4, false, "epicnature"));
		ListShopPackData.Add(new PackDataGroup("jungle2", "xo", 157, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("citylife3", "xn", 156, defPrice, 9 * 4, false, "cityscapes"));
		ListShopPackData.Add(new PackDataGroup("california", "xm", 155, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("tropical3", "xl", 154, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("mountains3", "xk", 153, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("lakes3", "xj", 152, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("florida", "xi", 151, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("egypt", "xh", 150, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("birds3", "xg", 149, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("tropicalanimals", "xf", 148, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("magicalnature", "xe", 147, defPrice, 9 * 4, false, "epicnature"));
		ListShopPackData.Add(new PackDataGroup("ireland", "xd", 146, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("sweets3", "xc", 145, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("coffee", "xb", 144, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("stilllife2", "xa", 143, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("newyork", "ny", 142, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("africa2", "ay", 141, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("asia2", "az", 140, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("europe", "eu", 139, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("cuteanimals2", "cv", 138, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("colors4", "cw", 137, defPrice, 9 * 4, false, "colorful"));
		ListShopPackData.Add(new PackDataGroup("beaches2", "bz", 136, defPrice, 9 * 4, false, "seascapes"));
		ListShopPackData.Add(new PackDataGroup("serenity", "sy", 135, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("kids4", "kz", 134, defPrice, 9 * 4, false, "kids"));
		ListShopPackData.Add(new PackDataGroup("france2", "fy", 133, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("germany2", "gy", 132, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("hawaii", "hb", 131, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("usa4", "uz", 130, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("mountains2", "mz", 129, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("lakes2", "lz", 128, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("canada2", "cz", 127, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("food3", "fz", 126, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("fishing", "hi", 125, defPrice, 9 * 4, false, "hobbies"));
		ListShopPackData.Add(new PackDataGroup("summersports", "up", 124, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("wintersports", "ws", 123, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("complex", "cx", 122, defPrice, 9 * 4, false, "colorful"));
		ListShopPackData.Add(new PackDataGroup("mist2", "md", 121, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("fruit3", "fg", 120, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("flowers3", "ff", 119, defPrice, 9 * 4, false, "flowers"));
		ListShopPackData.Add(new PackDataGroup("tropical2", "ti", 118, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("citylife2", "cg", 117, defPrice, 9 * 4, false, "cityscapes"));
		ListShopPackData.Add(new PackDataGroup("space2", "sj", 116, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("animals3", "am", 115, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("forests", "fe", 114, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("easter2", "es", 113, defPrice, 9 * 4, false, "celebrations"));
		ListShopPackData.Add(new PackDataGroup("pets2", "pc", 112, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("majestic3", "mc", 111, defPrice, 9 * 4, false, "epicnature"));
		ListShopPackData.Add(new PackDataGroup("sealife2", "sh", 110, defPrice, 9 * 4, false, "seascapes"));
		ListShopPackData.Add(new PackDataGroup("babyanimals2", "bn", 109, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("colors3", "cb", 108, defPrice, 9 * 4, false, "colorful"));
		ListShopPackData.Add(new PackDataGroup("christmas2", "cc", 107, defPrice, 9 * 4, false, "celebrations"));
		ListShopPackData.Add(new PackDataGroup("backpacking", "bp", 106, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("vangogh", "vg", 105, defPrice, 9 * 4, false, "art"));
		ListShopPackData.Add(new PackDataGroup("handcraft", "hk", 104, defPrice, 9 * 4, false, "hobbies"));
		ListShopPackData.Add(new PackDataGroup("countryside", "cy", 103, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("cruise", "cr", 102, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("kids3", "ks", 101, defPrice, 9 * 4, false, "kids"));
		ListShopPackData.Add(new PackDataGroup("thailand", "th", 100, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("scotland", "sd", 99, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("argentina", "ar", 98, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("newzealand", "nz", 97, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("mexico", "me", 96, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("scandinavia", "sv", 95, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("lasvegas", "lv", 94, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("food2", "fc", 93, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("fruit2", "ft", 92, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("summer2", "sc", 91, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("spring2", "sg", 90, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("autumn2", "at", 89, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("sweets2", "ss", 88, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("winter2", "wn", 87, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("paradise", "pr", 86, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("mist", "mi", 85, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("cats2", "ct", 84, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("dogs2", "dg", 83, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("birds2", "bd", 82, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("flowers2", "fw", 81, defPrice, 9 * 4, false, "flowers"));
		ListShopPackData.Add(new PackDataGroup("wildlife", "wl", 80, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("norway", "nw", 79, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("travel", "tv", 78, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("jungle", "ju", 77, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("lakes", "lk", 76, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("mountains", "mn", 75, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("india", "id", 74, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("citylife", "cf", 73, defPrice, 9 * 4, false, "cityscapes"));
		ListShopPackData.Add(new PackDataGroup("japan", "jp", 72, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("china", "ci", 71, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("stilllife", "sb", 70, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("famouspaintings2", "fi", 69, defPrice, 9 * 4, false, "art"));
		ListShopPackData.Add(new PackDataGroup("majestic2", "mt", 68, defPrice, 9 * 4, false, "epicnature"));
		ListShopPackData.Add(new PackDataGroup("usa3", "ua", 67, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("gardening", "gd", 66, defPrice, 9 * 4, false, "hobbies"));
		ListShopPackData.Add(new PackDataGroup("brazil", "br", 65, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("animals2", "ai", 64, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("babyanimals", "ba", 63, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("sunsets", "se", 62, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("food", "fd", 61, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("pets", "pe", 60, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("horses", "ho", 59, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("kids2", "kd", 58, defPrice, 9 * 4, false, "kids"));
		ListShopPackData.Add(new PackDataGroup("easter", "ea", 57, defPrice, 9 * 4, false, "celebrations"));
		ListShopPackData.Add(new PackDataGroup("colors2", "cl", 56, defPrice, 9 * 4, false, "colorful"));
		ListShopPackData.Add(new PackDataGroup("safari", "sf", 55, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("technology", "tn", 54, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("sealife", "sl", 53, defPrice, 9 * 4, false, "seascapes"));
		ListShopPackData.Add(new PackDataGroup("cuteanimals", "cu", 52, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("iceland", "ic", 51, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("sports", "so", 50, defPrice, 9 * 4, false, "hobbies"));
		ListShopPackData.Add(new PackDataGroup("worldheritagesites", "wh", 49, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("spring", "sr", 48, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("halloween", "hw", 47, defPrice, 9 * 4, false, "celebrations"));
		ListShopPackData.Add(new PackDataGroup("majestic", "mj", 46, defPrice, 9 * 4, false, "epicnature"));
		ListShopPackData.Add(new PackDataGroup("adventure", "ad", 45, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("colors", "co", 44, defPrice, 9 * 4, false, "colorful"));
		ListShopPackData.Add(new PackDataGroup("cats", "ca", 43, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("dogs", "do", 42, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("sweets", "sw", 41, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("animals", "an", 40, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("famouspaintings", "fp", 39, defPrice, 9 * 4, false, "art"));
		ListShopPackData.Add(new PackDataGroup("birds", "bi", 38, defPrice, 9 * 4, false, "animals"));
		ListShopPackData.Add(new PackDataGroup("flowers", "fl", 37, defPrice, 9 * 4, false, "flowers"));
		ListShopPackData.Add(new PackDataGroup("winter", "wi", 36, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("asia", "as", 35, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("usanorth", "un", 34, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("usasouth", "us", 33, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("tropical", "tp", 32, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("summer", "su", 31, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("farming", "fa", 30, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("alaska", "al", 29, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("autumn", "au", 28, defPrice, 9 * 4, false, "seasons"));
		ListShopPackData.Add(new PackDataGroup("vintage", "vt", 27, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("cathedrals", "cd", 26, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("powernature", "pn", 25, defPrice, 9 * 4, false, "nature"));
		ListShopPackData.Add(new PackDataGroup("worldwonders", "wo", 24, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("fruit", "fu", 23, defPrice, 9 * 4, false, "cuisine"));
		ListShopPackData.Add(new PackDataGroup("kids", "ki", 22, defPrice, 9 * 4, false, "kids"));
		ListShopPackData.Add(new PackDataGroup("beaches", "be", 21, defPrice, 9 * 4, false, "seascapes"));
		ListShopPackData.Add(new PackDataGroup("sailing", "si", 20, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("ancient", "ac", 19, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("music", "mu", 18, defPrice, 9 * 4, false, "hobbies"));
		ListShopPackData.Add(new PackDataGroup("space", "sp", 17, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("trains", "tr", 16, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("france", "fr", 15, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("germany", "ge", 14, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("castles", "cs", 13, defPrice, 9 * 4, false, "travel"));
		ListShopPackData.Add(new PackDataGroup("england", "el", 12, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("canada", "cn", 11, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("australia", "aa", 10, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("italy", "it", 9, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("russia", "ru", 8, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("spain", "sn", 7, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("greece", "gr", 6, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("africa", "af", 5, defPrice, 9 * 4, false, "geography"));
		ListShopPackData.Add(new PackDataGroup("antiquities", "aq", 4, defPrice, 9 * 4, false, "various"));
		ListShopPackData.Add(new PackDataGroup("christmas", "ch", 3, defPrice, 9 * 4, false, "celebrations"));
		ListShopPackData.Add(new PackDataGroup("paintings", "pa", 2, defPrice, 9 * 4, false, "art"));
	}
	
	/// <summary>
	/// Deletes cached daily images numbered 1 to NUM_DAILY, four files per number. Unless forced,
	/// it spares the numbers of the last NUM_SHOW_LAST_DAILYS days and any daily listed in
	/// InProgress. For example, index 41 handles daily-042 and checks daily-042 followed by a bar.
	/// Errors are swallowed so one failure stops the sweep quietly.
	/// </summary>
	public void CleanDailyPuzzles(bool force)
	{
		List<int> skipDayDates = new List<int>();
		for (int i = 0; i < NUM_SHOW_LAST_DAILYS; i++)
		{
			skipDayDates.Add(GetDailyItem(-i));
		}
		try
		{
			for (int i = 0; i < NUM_DAILY; i++)
			{
				if ((force) || (!skipDayDates.Contains(i + 1)))
				{
					string lookID = "daily-" + (i + 1).ToString().PadLeft(3, '0') + "|";	
					if ((force) || (!Globals.options.InProgress.Contains(lookID)))	//delete only where not at playing
					{	
						PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/daily/daily-{0:D3}.jpg", i + 1)));
						PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/daily/daily-{0:D3}-preview.jpg", i + 1)));	
						PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/daily/daily-{0:D3}-2x.jpg", i + 1)));
						PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/daily/daily-{0:D3}-preview-2x.jpg", i + 1)));	
					}
				}
			}		
		} 
		catch(System.Exception) {}
	}
	
	/// <summary>
	/// Deletes each file in the custom folder, then the folder itself recursively, and recreates an
	/// empty folder; failures in either step are ignored so the folder is still recreated.
	/// </summary>
	public void CleanCustomPuzzles()
	{
		try
		{
			string[] files = System.IO.Directory.GetFiles(NorvitiaImagePicker.GetCustomFolder());	
			for (int i = 0; i <= files.GetUpperBound(0); i++)
			{
				PackDownloadManager.DeleteCachedFile(files[i]);		
			}
		}
		catch(System.Exception) {}
		try
		{
			string folder = NorvitiaImagePicker.GetCustomFolder();
			if (System.IO.Directory.Exists(folder)) System.IO.Directory.Delete(folder, true);
		}
		catch(System.Exception) {}
		PackDownloadManager.CreateCustomFolder();
	}		

	/// <summary>
	/// Clears puzzle data and saves of both daily groups and of every item in owned packs; unowned
	/// shop packs and custom photos are left untouched.
	/// </summary>
	public void ClearPuzzles()
	{
		//daily
		if (DailyPackDataGroup != null)
		{
			for (int i = 0; i < DailyPackDataGroup.ListChildren.Count; i++)
			{
				PackDataBase pdb = DailyPackDataGroup.ListChildren[i];
				if ((pdb != null) && (pdb is PackDataItem)) 
				{
					(pdb as PackDataItem).ClearPuzzle();
					(pdb as PackDataItem).ClearSave();
				}
			}
		}
		if (PremiumDailyPackDataGroup != null)
		{
			for (int i = 0; i < PremiumDailyPackDataGroup.ListChildren.Count; i++)
			{
				PackDataBase pdb = PremiumDailyPackDataGroup.ListChildren[i];
				if ((pdb != null) && (pdb is PackDataItem)) 
				{
					(pdb as PackDataItem).ClearPuzzle();
					(pdb as PackDataItem).ClearSave();
				}
			}
		}		
		//available
		for (int i = 0; i < ListAvailablePackData.Count; i++)
		{
			PackDataGroup pdg = ListAvailablePackData[i];
			if (pdg != null)
			{
				for (int j = 0; j < pdg.ListChildren.Count; j++)
				{
					PackDataBase pdb = pdg.ListChildren[j];
					if ((pdb != null) && (pdb is PackDataItem)) 
					{
						PackDataItem pdi = (pdb as PackDataItem);
						if (pdi != null)
						{
							pdi.ClearPuzzle();	
							pdi.ClearSave();
						}
					}
				}
			}
		}		
	}

	/// <summary>
	/// Applies the online pack list, where each line is packid=mark for shop packs. Marks are reset
	/// first and the featured list rebuilt, so packs missing from the text lose earlier marks. A
	/// sale2,NN entry marks a sale with percentage NN, but not for zero-price packs on Google Play,
	/// and sets the PC sale price. Afterwards RemoveOldShopMarkGroup hides the price of packs that
	/// keep a percentage but have no mark.
	/// </summary>
	public void ProcessTextFilePacks(string text, bool isStartupCheck)
	{
		if (string.IsNullOrEmpty(text)) return;
		string[] lines = text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);		
		ListFeaturedPackData.Clear();
		RemoveShopMarkGroup();
		for (int i = 0; i < lines.GetUpperBound(0) + 1; i++)
		{
			string[] items = lines[i].Split(new string[] { "=" }, System.StringSplitOptions.RemoveEmptyEntries);
			if (items.GetUpperBound(0) >= 1)
			{
				PackDataGroup old = FindItemInPackDataGroupList(ListShopPackData, items[0]);
				if (old != null)
				{
					//featured
					if ((items[1].ToLower() == "featured") || (items[1].ToLower() == "featured2"))
					{
					   	old.IsFeatured = true;
						if (!ListFeaturedPackData.Contains(old))
						{
							ListFeaturedPackData.Add(old);	
						}
					}
					//popular
					if (items[1].ToLower() == "popular")
					{
						old.MarkGroup = "popular";	
					}						
					//sale
					if (items[1].ToLower() == "sale")
					{
						old.MarkGroup = "sale";
					}						
					//new
					if (items[1].ToLower() == "new")
					{
						old.MarkGroup = "new";
					}						
					//hidden
					if (items[1].ToLower() == "hidden")
					{
						old.MarkGroup = "hidden";	
					}						
					// For example, sale2,30 splits into sale2 and 30, giving the sale mark and a
					// percentage of 30.
					if (items[1].ToLower().Contains("sale2"))
					{
						string[] salesSplit = items[1].Split(new string[] { "," }, System.StringSplitOptions.None);
						old.MarkGroup = "sale";
						if ((NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay) && (old.PriceDecimal == 0))
						{
							old.MarkGroup = "";
						}						
						if ((salesSplit != null) && (salesSplit.GetUpperBound(0) >= 1))
						{
							// Outside the startup check, a pack getting its first percentage hides
							// its price when no store sale items are available.
							if ((!isStartupCheck) && (string.IsNullOrEmpty(old.SalePercentage) && (!Globals.HasIapSalesItems())))
							{
								old.ShowPrice = false;
							}
							old.SalePercentage = salesSplit[1];
						}
						if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC)
						{
							old.Price = "$1.99";	
						}						
					}
				}
			}
		}
		RemoveOldShopMarkGroup();
	}
	
	/// <summary>
	/// Reorders the shop list by the IDs given one per line, compared trimmed and lowercased. Packs
	/// not named keep their previous relative order after the named ones. For example, lines c and
	/// a over a shop of a, b, c give c, a, b. The list object is replaced, not reordered in place.
	/// </summary>
	public void ProcessTextFilePackOrder(string text)
	{
		if (string.IsNullOrEmpty(text)) return;
		string[] lines = text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
		List<PackDataGroup> tempPack = new List<PackDataGroup>();
		List<PackDataGroup> copyTempPack = new List<PackDataGroup>(ListShopPackData);
		for (int i = 0; i <= lines.GetUpperBound(0); i++)
		{
			PackDataGroup found = FindItemInPackDataGroupList(ListShopPackData, lines[i].Trim().ToLower());
			if (found != null)
			{
				tempPack.Add(found);
				copyTempPack.Remove(found);
			}
		}
		for (int i = 0; i < copyTempPack.Count; i++)
		{
			if (!tempPack.Contains(copyTempPack[i]))
			{
				tempPack.Add(copyTempPack[i]);
			}
		}
		if ((tempPack != null) && (tempPack.Count > 0))
		{
			ListShopPackData = tempPack;
		}
	}	

	/// <summary>
	/// Stores the raw text in options even when empty, but empty text returns before clearing, so
	/// the previous custom dailies stay. Each line is date=description; the date is lowercased and
	/// trimmed to match the eight-digit form built by FindDailyCustomItem. Text after a second = is
	/// dropped.
	/// </summary>
	public void ProcessTextFileDaily(string text)
	{
		Globals.options.CurrentCustomDailys = text;
		if (string.IsNullOrEmpty(text)) return;
		string[] lines = text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
		ListDailyCustom.Clear();
		for (int i = 0; i < lines.GetUpperBound(0) + 1; i++)
		{
			string[] items = lines[i].Split(new string[] { "=" }, System.StringSplitOptions.RemoveEmptyEntries);
			if (items.GetUpperBound(0) >= 1)
			{
				ListDailyCustom.Add(new DailyCustomItem(items[0].ToLower().Trim(), items[1].Trim()));
			}
		}
	}

	/// <summary>
	/// Moves bought, non-revoked packs from the shop into the owned list, clearing their mark and
	/// parent, and removes every owned pack from the shop. Packs named in BoughtPacks are then
	/// moved to the front one by one, so the last named ends up first: a|b|c gives c, b, a, then
	/// the rest.
	/// </summary>
	public void UpdateAvailablePacks()
	{
		for (int i = 0; i < ListShopPackData.Count; i++)
		{
			if ((ListShopPackData[i].IsBought) && (!ListShopPackData[i].IsRevoked))
			{
				ListShopPackData[i].MarkGroup = "";
				ListShopPackData[i].Parent = null;
				ListShopPackData[i].ParentFolder = "";
				ListAvailablePackData.Add(ListShopPackData[i]);
			}
		}	
		for (int i = 0; i < ListAvailablePackData.Count; i++)
		{
			ListShopPackData.Remove(ListAvailablePackData[i]);
		}	
		string[] order = Globals.options.BoughtPacks.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i <= order.GetUpperBound(0); i++)
		{
			PackDataGroup found = FindItemInPackDataGroupList(ListAvailablePackData, order[i]);
			if (found != null)
			{	
				ListAvailablePackData.Remove(found);
				ListAvailablePackData.Insert(0, found);
			}
		}
		UpdateShopGroup();
		UpdateNewIcon();
	}
	
	/// <summary>
	/// Clears the new flag on every shop pack.
	/// </summary>
	public void RemoveShopNewMarks()
	{
		for (int i = 0; i < ListShopPackData.Count; i++)
		{
			if (ListShopPackData[i] != null) ListShopPackData[i].IsNew = false;
		}	
	}
	
	/// <summary>
	/// Clears every shop mark so ProcessTextFilePacks starts from none.
	/// </summary>
	public void RemoveShopMarkGroup()
	{
		for (int i = 0; i < ListShopPackData.Count; i++)
		{
			if (ListShopPackData[i] != null) ListShopPackData[i].MarkGroup = "";
		}	
	}

	/// <summary>
	/// A pack that still has a sale percentage but lost its mark stops showing its price.
	/// </summary>
	public void RemoveOldShopMarkGroup()
	{
		for (int i = 0; i < ListShopPackData.Count; i++)
		{
			if ((ListShopPackData[i] != null) && (!string.IsNullOrEmpty(ListShopPackData[i].SalePercentage)) && (string.IsNullOrEmpty(ListShopPackData[i].MarkGroup)))
			{
				ListShopPackData[i].MarkGroup = "";
				ListShopPackData[i].ShowPrice = false;
			}
		}	
	}	
	
	void UpdateNewIcon()
	{
	}	
	
	void Update()
	{
		// PACK_PREMIUM_GROUP_HEADER_HEIGHT is 360, so the spinner turns 360 degrees per second.
		if (rotateWaiting && (TransformWaiting != null))
		{
			TransformWaiting.Rotate(-Vector3.forward * PACK_PREMIUM_GROUP_HEADER_HEIGHT * Time.deltaTime);
		}
		// Polls the search box each frame; any change rebuilds the list from the top with the
		// trimmed text. Emptying the box rebuilds the full list, which respawns the header with
		// its input hidden, so the input is shown and refocused.
		if (TextInput != null) 
		{
			string newSearch = TextInput.Text;
			if (newSearch != previousSearch)
			{
				previousSearch = newSearch;
				if (newSearch == "") newSearch = "*"; else newSearch = newSearch.Trim();
				lastScrollPosition = 0;
				CreateList(newSearch);
				if (previousSearch == "")
				{
					TextInput.transform.gameObject.SetActive(true);
					TextInput.SetFocus();
				}					   
			}
		}
	}
	
	/// <summary>
	/// Deletes the s.p. save key for an ID, with each slash replaced by a dash.
	/// </summary>
	public void ClearPackDataItemSave(string theID)
	{
		string saveID = theID.Replace("/", "-");
		NorvitiaSave.DeleteKey("s.p." + saveID);
	}
	
	/// <summary>
	/// Deletes the nine s.s.&lt;id&gt;. keys of a puzzle's saved progress and removes the ID
	/// followed by a bar from InProgress, so the progress view no longer lists it; an empty ID does
	/// nothing.
	/// </summary>
	public void ClearPackDataItemSaveProgress(string theID)
	{
		if (string.IsNullOrEmpty(theID)) return;
		string oldSaveID = "s.s." + theID + ".";
		NorvitiaSave.DeleteKey(oldSaveID + "state");
		NorvitiaSave.DeleteKey(oldSaveID + "time");
		NorvitiaSave.DeleteKey(oldSaveID + "size");
		NorvitiaSave.DeleteKey(oldSaveID + "rotation");
		NorvitiaSave.DeleteKey(oldSaveID + "progress");
		NorvitiaSave.DeleteKey(oldSaveID + "pieces");
		NorvitiaSave.DeleteKey(oldSaveID + "connections");
		NorvitiaSave.DeleteKey(oldSaveID + "pieceset");
		NorvitiaSave.DeleteKey(oldSaveID + "largearea");
		Globals.options.InProgress = Globals.options.InProgress.Replace(theID + "|", "");
	}
}
