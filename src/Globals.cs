/*
 * Holds the game's fixed identifiers and settings, the static references other components share,
 * and stateless helpers for language, platform, screen, parsing, dates and UI collider sizing.
 * Language setup flows through SetGameLanguage, which reads options.Language, resolves "default"
 * from the device language, stores the result back and sets gameLanguage. GetLanguageString maps
 * gameLanguage back to its key, and UpdateAllLocalizedText refreshes every registered
 * TextBehavior. The static manager and camera references start null, so options must be assigned
 * before SetGameLanguage, textManager before ReplacePcBuildText, and CameraGame before IsTablet.
 * Feature checks all read NorvitiaPlatform.platformType, and the bounds helpers fit a tk2dUIItem's
 * collider to the meshes beneath it.
 */
using UnityEngine;
using VoxelBusters.EssentialKit;
using System.Collections.Generic;
using System;

public static class Globals {

	public static string GAMENAME = "Jigsaw Puzzle Epic";
	public static string COMPANY	   = "Norvitia Games";
	public static string ANDROIDID = "com.norvitia.android.jigsawpuzzleepic";
	public static bool PUZZLE_SHOW_DESCRIPTIONS = false;

	//************************
	// Always change these to release new version of game
	//************************
	public const int VERSIONCODE	           = 126;
	public const string VERSION                = "1.8.9";
	public const string UPDATE_MESSAGE		   = "^cFF0FNew in this version:^cFFFF\n\n- Added 1 new free pack: Wild Animals 3.\n\nEnjoy!";
	public const string UPDATE_MESSAGE_FREE    = "^cFF0FNew in this version:^cFFFF\n\n- Added 1 new free pack: Wild Animals 3.\n\nEnjoy!";
	public const string UPDATE_VERSION		   = "y";

	public const string WEBSITE             = "https://www.puzzlestudio.example/jigsawpuzzleepic/";
	public const string BUYLINK	            = "https://www.puzzlestudio.example/jigsawpuzzleepic/";

	public const string URL_PRIVACY			= "https://www.puzzlestudio.example/privacy/";

	public const string GAMEID            = "jigsawpuzzleepic";
	public const string IOSID             = "com.norvitia.ios.jigsawpuzzleepic";
	public const string MACID			  = "com.norvitia.mac.jigsawpuzzleepic";
	public const string MACAPPSTORECATEGORY = "public.app-category.puzzle-games";
	public const string MACAPPSTOREMINOSVERSION = "10.14";
	public const string OSXMINOSVERSION = "10.14";
	public const string MAGICVALUE        = "51";
	public const string GID      		  = "YOUR_APP_STORE_ID";

	public const string NORVITIA_ACC_URL = "https://accounts.puzzlestudio.example/api/Accounts";

	//Dont' forget to change this to FALSE before publishing load otherwise the game won't load properly.
	public const bool DEBUG_BUILD		  = false;

	/// <summary>
	/// Each member has a lowercase key that is matched in SetGameLanguage and returned by
	/// GetLanguageString, so adding a language means adding a case to both switches.
	/// </summary>
	public enum GAME_LANGUAGE_TYPE {
		LANGUAGE_ENGLISH,
		LANGUAGE_NORWEGIAN,
		LANGUAGE_SWEDISH,
		LANGUAGE_DANISH,
		LANGUAGE_FINNISH,
		LANGUAGE_FRENCH,
		LANGUAGE_GERMAN,
		LANGUAGE_AMERICAN_SPANISH,
		LANGUAGE_BRAZIL_PORTUGUESE,
		LANGUAGE_ITALIAN,
		LANGUAGE_DUTCH,
		LANGUAGE_RUSSIAN
	};

	/********* CONSTANTS **********/
	public const string TK2DSYSTEM_1X = "1x";
	public const string TK2DSYSTEM_2X = "2x";

	/// <summary>
	/// Starts at -1 and is only declared here, with no other use in these helpers.
	/// </summary>
	public static int NumFreePacks = -1;
	public static string GotCrashedCustomPhoto = "";
	//used to version the cache of the assetbundles
	public const int VERSION_ASSETBUNDLES = 1;
	public const string OPTION_DEFAULT_BACKGROUND = "ScBackground-01";
	public const string SCENE_MAIN	= "SceneMain";
	public const string SCENE_LOAD = "SceneLoad";

	public static GAME_LANGUAGE_TYPE gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;

	public const string UNITY_TAG_PIECE = "Piece";
	public const int	UNITY_LAYER_DEFAULT = 0;
	public const int UNITY_LAYER_GUI = 8;
	public static Color COLOR_INVISIBLE = new Color(1,1,1,0);
	public static Color COLOR_INVISIBLE_BLACK = new Color(0,0,0,0);	//Black but invisible

	/// <summary>
	/// Shared registries that other components fill; ListLocalizeText is walked by
	/// UpdateAllLocalizedText whenever the language changes.
	/// </summary>
	public static List<GuiAnchor> ListGuiAnchor = new List<GuiAnchor>();
	public static List<TextBehavior> ListLocalizeText = new List<TextBehavior>();

	/// <summary>
	/// These references start null and are only read here, so every helper that dereferences one
	/// needs it assigned first.
	/// </summary>
	public static GoalManager goalManager = null;
	public static Options options = null;
	public static NorvitiaPlatform platform = null;
	public static NorvitiaSaveManager saveManager = null;
	public static SceneLoad sceneLoad = null;
	public static NorvitiaAccountsBehavior norvitiaAccountsBehavior = null;
    public static PackDownloadManager packDownloadManager = null;
    public static Camera CameraGame = null;

	
		
	public static bool HasRunInit = false;
	public static bool ScheduledCloudLoad = false;
	public static bool Is2x = false;
	
	/// <summary>
	/// Prefixes each message with Time.time, the seconds since startup, so log lines can be ordered
	/// by game time.
	/// </summary>
	static public void Log(object obj){
		Debug.Log(Time.time.ToString() + " - " + obj);
	}
	
	/// <summary>
	/// Throws if options is null. The stored language is lowercased before comparison, so "French"
	/// and "french" resolve the same way.
	/// </summary>
	static public void SetGameLanguage() {
		string tempLanguageDefault = options.Language.ToLower();
		// "default" means no explicit choice, so the device language decides. Any system language
		// without a case that sets a key keeps "english".
		if (tempLanguageDefault == "default") {
			tempLanguageDefault = "english";
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Afrikaans: break;
                case SystemLanguage.Arabic: break;
                case SystemLanguage.Basque: break;
                case SystemLanguage.Belarusian: break;
                case SystemLanguage.Bulgarian: break;
                case SystemLanguage.Catalan: break;
                case SystemLanguage.Chinese: tempLanguageDefault = "chinese"; break;
                case SystemLanguage.ChineseSimplified: break;
                case SystemLanguage.ChineseTraditional: break;
                case SystemLanguage.Czech: break;
                case SystemLanguage.Danish: tempLanguageDefault = "danish"; break;
                case SystemLanguage.Dutch: tempLanguageDefault = "dutch"; break;
                case SystemLanguage.English: break;
                case SystemLanguage.Estonian: break;
                case SystemLanguage.Faroese: break;
                case SystemLanguage.Finnish: tempLanguageDefault = "finnish"; break;
                case SystemLanguage.French: tempLanguageDefault = "french"; break;
                case SystemLanguage.German: tempLanguageDefault = "german"; break;
                case SystemLanguage.Greek: break;
                case SystemLanguage.Hebrew: break;
                case SystemLanguage.Hugarian: break;
                case SystemLanguage.Icelandic: break;
                case SystemLanguage.Indonesian: break;
                case SystemLanguage.Italian: tempLanguageDefault = "italian"; break;
                case SystemLanguage.Japanese: tempLanguageDefault = "japanese"; break;
                case SystemLanguage.Korean: tempLanguageDefault = "korean"; break;
                case SystemLanguage.Latvian: break;
                case SystemLanguage.Lithuanian: break;
                case SystemLanguage.Norwegian: tempLanguageDefault = "norwegian"; break;
                case SystemLanguage.Polish: break;
                case SystemLanguage.Portuguese: tempLanguageDefault = "brazil_portuguese"; break;
                case SystemLanguage.Romanian: break;
                case SystemLanguage.Russian: tempLanguageDefault = "russian"; break;
                case SystemLanguage.SerboCroatian: break;
                case SystemLanguage.Slovak: break;
                case SystemLanguage.Slovenian: break;
                case SystemLanguage.Spanish: tempLanguageDefault = "american_spanish"; break;
                case SystemLanguage.Swedish: tempLanguageDefault = "swedish"; break;
                case SystemLanguage.Thai: break;
                case SystemLanguage.Turkish: break;
                case SystemLanguage.Ukrainian: break;
                case SystemLanguage.Unknown: break;
                case SystemLanguage.Vietnamese: break;
            }
			// Writing the resolved key back replaces "default", so later calls skip device
			// detection and reuse the same language.
			options.Language = tempLanguageDefault;
		}

		// A key with no case here, such as the "chinese", "japanese" and "korean" results above,
		// leaves gameLanguage at its previous value, which starts as English.
		switch (tempLanguageDefault) {

			case "english": 			gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH; break;
			case "norwegian": 			gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN; break; 
			case "swedish": 			gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH; break;
			case "danish": 				gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_DANISH; break; 
			case "finnish": 			gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH; break; 
			case "french": 				gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH; break; 
			case "german": 				gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN; break; 
			case "american_spanish": 	gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH; break; 
			case "brazil_portuguese": 	gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE; break;
            case "italian": 			gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN; break;
            case "dutch":				gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_DUTCH; break;
            case "russian":				gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_RUSSIAN; break;
        }
	}

    public static void UpdatePuzzleTextManager()
    {
        // Re-reads the "puzzles" text through textPuzzleManager, so textPuzzleManager must be
        // assigned first.
        textPuzzleManager.ReadFile("puzzles", true);
    }

    /// <summary>
    /// Inverse of the second switch in SetGameLanguage. It starts at "english" so a value without a
    /// case still yields a usable key.
    /// </summary>
    public static string GetLanguageString() {

		string theString = "english";
		switch(gameLanguage) {
			case GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH: theString = "english"; break;
            case GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN: 		theString = "norwegian"; break;
            case GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH: 			theString = "swedish"; break;
            case GAME_LANGUAGE_TYPE.LANGUAGE_DANISH: 			theString = "danish"; break;
            case GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH: 			theString = "finnish"; break;
            case GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH: 			theString = "french"; break; 
            case GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN: 			theString = "german"; break; 
            case GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH:  theString = "american_spanish"; break; 
            case GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE: theString = "brazil_portuguese"; break;
            case GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN: 			theString = "italian"; break;
            case GAME_LANGUAGE_TYPE.LANGUAGE_DUTCH:				theString = "dutch"; break;
            case GAME_LANGUAGE_TYPE.LANGUAGE_RUSSIAN:			theString = "russian"; break;
		}
		return theString;
	}
	
	static public void UpdateAllLocalizedText()
	{
		foreach (var currentTextBehavior in ListLocalizeText) {
			currentTextBehavior.SetLocalizedText();
		}
	}
	
	static public TextManager textManager = null;
	static public TextManager textPuzzleManager = null;

	/// <summary>
	/// Only runs for PC, MacAppStore and Web, per IsPcBuild. It looks up localized touch words and
	/// swaps them in all texts for their mouse equivalents. textManager must be loaded first,
	/// because the words come from its own tables.
	/// </summary>
	public static void ReplacePcBuildText(){
		if(IsPcBuild()){
			#region TAP
			string toReplace = textManager.GetText("Tap","");
			string theReplace = textManager.GetText("Click","");
			
			// An empty lookup is skipped, since replacing an empty string would fail or change
			// nothing. The exact-case pass and then the lowercase pass turn both "Tap to start"
			// and "tap a piece" into their "Click" forms.
			if(!string.IsNullOrEmpty(toReplace)){
				textManager.ReplaceOnAll(toReplace,theReplace);
				textManager.ReplaceOnAll(toReplace.ToLower(),theReplace.ToLower());
			}
            #endregion

            #region Pinch
            toReplace = textManager.GetText("Pinch","");
			theReplace = textManager.GetText("MouseWheel","");
			
			if(!string.IsNullOrEmpty(toReplace)){
				textManager.ReplaceOnAll(toReplace,theReplace);
				textManager.ReplaceOnAll(toReplace.ToLower(),theReplace.ToLower());
			}
            #endregion

            #region Swipe
            toReplace = textManager.GetText("Swipe","");
			theReplace = textManager.GetText("Drag","");
			
			if(!string.IsNullOrEmpty(toReplace)){
				textManager.ReplaceOnAll(toReplace,theReplace);
				textManager.ReplaceOnAll(toReplace.ToLower(),theReplace.ToLower());
			}
            #endregion

        }
	}

	/// <summary>
	/// Every platform except Web takes the URL held in OnlineOptions.assetbundleurl. Web uses the
	/// fixed address below.
	/// </summary>
	public static string GetAssetBundleUrlConst(){
		if(!IsWeb()){
			return OnlineOptions.assetbundleurl;
		}

		return "https://www.puzzlestudio.example/onlinegames/jigsawpuzzleepic/assets/";
	}	

	/// <summary>
	/// Android stores, iOS and MacAppStore return their full ids. PC, WindowsUniversal and Web
	/// append a suffix to the shared prefix. The default label shares PC's branch, so any unlisted
	/// platform type gets the PC identifier.
	/// </summary>
	public static string GetBundleIdentifier () {
		string theString = "com.norvitia.";
		
		switch(NorvitiaPlatform.platformType) {
		case NorvitiaPlatform.PlatformType.Amazon: theString = Globals.ANDROIDID; break;
		case NorvitiaPlatform.PlatformType.GooglePlay: theString = Globals.ANDROIDID; break;
		case NorvitiaPlatform.PlatformType.iOS: theString = Globals.IOSID; break;
		case NorvitiaPlatform.PlatformType.PC:
		default: theString += "pc.jigsawpuzzleepic"; break;
		case NorvitiaPlatform.PlatformType.MacAppStore: theString = Globals.MACID; break;
		case NorvitiaPlatform.PlatformType.WindowsUniversal: theString += "windowsuniversal.jigsawpuzzleepic"; break;
        case NorvitiaPlatform.PlatformType.Web: theString += "web.jigsawpuzzleepic"; break;

		}
		
		return theString;
	}

	/// <summary>
	/// Splits on both slash kinds and drops empty pieces, so "a/b\\c.png" gives "c.png" and a
	/// trailing slash on "dir/" still gives "dir". Input with no segments returns "". www must be
	/// non-null.
	/// </summary>
	static public string ExtractWwwFilename(string www) {

		string[] separator = {@"\", "/"};

		string[] tempWWW = www.Split(separator, StringSplitOptions.RemoveEmptyEntries);
		if(tempWWW != null && tempWWW.Length > 0) {
			return tempWWW[tempWWW.GetUpperBound(0)];
		}
		return "";
	}

	/// <summary>
	/// A safe way to get a field from json even if minijson fails to work
	/// </summary>
	/// <returns>The simple fast get mini json field.</returns>
	/// <param name="field">Field.</param>
	/// <param name="json">Json.</param>
	public static string SimpleFastGetMiniJsonField(string field, string json){
		if(string.IsNullOrEmpty(json)){
			return "";
		}

		if(string.IsNullOrEmpty(field)){
			return "";
		}

		// All spaces are removed, both around the JSON syntax and inside values, so a value such
		// as "My Cat" comes back as "MyCat".
		var newJson = json.Replace(" ","");
		var resultAsString = "";

		try{
			//title is not really accurate here
			int titlePos = newJson.IndexOf(field);

			if(titlePos != -1){
				titlePos = titlePos + field.Length;
				// Skips the closing key quote, the colon and the opening value quote. For
				// {"title":"Cat"} the match is at 2, plus 5 for "title" gives 7, and plus 3 gives
				// 10, the 'C'. Reading stops at the next single or double quote, giving "Cat".
				titlePos = titlePos + 3; //"title:: Something...
				for(int a=titlePos;a<newJson.Length;a++){
					if(newJson[a]=='"'||newJson[a]=='\''){
						break;
					}
					resultAsString += newJson[a].ToString();
				}

				return resultAsString;
			}

		}catch(Exception){
		}

		return "";
	}
		
		
	#region get the url with https version
	public static string GetHttpsUrl(string url){
		string theUrl = url;

		if(string.IsNullOrEmpty(url)){
			return url;
		}
		
		if(theUrl.Contains("http://")){
			theUrl = theUrl.Replace("http://","https://");
		}

		return theUrl;
	}
	#endregion
	
	#region convert int date to datetime
	/// <summary>
	/// Expects the eight-digit year*10000 + month*100 + day form made by GetTodaysDateAsInt. Values
	/// outside 8 digits return the current time.
	/// </summary>
	public static DateTime GetIntDateAsDateTime(int date){
		if(date>=10000000 && date<=99999999){
			
		} else {
			return DateTime.Now;
		}
		
		DateTime theRetrievedDate = DateTime.Now;
		
		// An impossible month or day makes the DateTime constructor throw, which is caught so the
		// current time is kept. For example, 12345678 splits into year 1234, month 56 and day 78,
		// and the constructor rejects month 56.
		try{
			theRetrievedDate = new DateTime(date/10000,(date/100)%100,(date)%100);
		}catch(Exception){
		}
		
		return theRetrievedDate;
	}	
	#endregion


	/// <summary>
	/// Packs the local date as year*10000 + month*100 + day, an eight-digit number that sorts in
	/// date order and is read back by GetIntDateAsDateTime.
	/// </summary>
	public static int GetTodaysDateAsInt(){
		return DateTime.Now.Year * 10000 + DateTime.Now.Month * 100 + DateTime.Now.Day;
	}

	/// <summary>
	/// Seconds since a fixed reference date in local time. The float result is in the hundreds of
	/// millions, where adjacent float values are several seconds apart.
	/// </summary>
	public static float GetDateTimeNowAsSecs(){
		return (float)(DateTime.Now - new DateTime(2014,1,1)).TotalSeconds;

	}



    #region InternetReachability
    /// <summary>
    /// Reports only whether a network route exists, not whether any server answers.
    /// </summary>
    public static bool IsInternetAvailable()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
            return true;
        return false;
    }
    #endregion

    /// <summary>
    /// Uses SceneMain's camera, not Globals.CameraGame. customZ is passed as the z of the screen
    /// point handed to ScreenToWorldPoint.
    /// </summary>
    public static Vector3 GetMousePosition(float customZ)
    {

        return SceneMain.Instance.CameraGame.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, customZ));
    }

    //if the Z position of the object is changed this value have to be used otherwise the animation will move the object wrongly
    public static Vector3 GetVector3CustomZ(Vector3 org, float customZ)
    {
        return new Vector3(org.x, org.y, customZ);
    }

    #region Platform Helper
    /// <summary>
    /// has below Mac OS X version 10.8 (mountain lion)
    /// </summary>
    public static bool HasBelowMountainLion()
    {
        // Substring checks on the OS description, so any string containing one of these version
        // prefixes counts.
        string theString = SystemInfo.operatingSystem;
        if (theString.Contains("Mac OS X 10.4") || theString.Contains("Mac OS X 10.5")
            || theString.Contains("Mac OS X 10.6") || theString.Contains("Mac OS X 10.7"))
        {
            return true;
        }
        return false;
    }

    public static bool HasBelowLion()
    {
        string theString = SystemInfo.operatingSystem;
        if (theString.Contains("Mac OS X 10.4") || theString.Contains("Mac OS X 10.5")
            || theString.Contains("Mac OS X 10.6"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// has below IOS Version 5
    /// </summary>
    public static bool HasBelowIos5()
    {
        string theString = SystemInfo.operatingSystem;
        if (theString.Contains("iPhone OS 1") || theString.Contains("iPhone OS 2")
            || theString.Contains("iPhone OS 3") || theString.Contains("iPhone OS 4")
            )
        {
            return true;
        }
        return false;
    }

    public static bool HasBelowIos6()
    {
        string theString = SystemInfo.operatingSystem;
        if (theString.Contains("iPhone OS 1") || theString.Contains("iPhone OS 2") || theString.Contains("iPhone OS 3") || theString.Contains("iPhone OS 4")
            || theString.Contains("iPhone OS 5") )
        {
            return true;
        }
        return false;
    }

    public static bool HasBelowAndroid13()
    {
        string theString = SystemInfo.operatingSystem;
        // Each version is tested with a trailing space or a dot, so that "Android OS 1" cannot
        // match the start of "Android OS 13".
        if (theString.Contains("Android OS 1 ") || theString.Contains("Android OS 1.") || theString.Contains("Android OS 2 ") || theString.Contains("Android OS 2.")
            || theString.Contains("Android OS 3 ") || theString.Contains("Android OS 3.")
            || theString.Contains("Android OS 4 ") || theString.Contains("Android OS 4.")
            || theString.Contains("Android OS 5 ") || theString.Contains("Android OS 5.")
            || theString.Contains("Android OS 6 ") || theString.Contains("Android OS 6.")
            || theString.Contains("Android OS 7 ") || theString.Contains("Android OS 7.")
            || theString.Contains("Android OS 8 ") || theString.Contains("Android OS 8.")
            || theString.Contains("Android OS 9 ") || theString.Contains("Android OS 9.")
            || theString.Contains("Android OS 10 ") || theString.Contains("Android OS 10.")
            || theString.Contains("Android OS 11 ") || theString.Contains("Android OS 11.")
            || theString.Contains("Android OS 12 ") || theString.Contains("Android OS 12.")
            )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True for the six listed platform types, which leaves out Web. HasNorvitiaCode below tests
    /// the same set.
    /// </summary>
    public static bool HasNorvitiaFeed()
    {
        return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal
            );
    }

	/// <summary>
	/// Only WindowsUniversal returns true.
	/// </summary>
	public static bool HasNotCustomPhoto()
	{
		return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal
		);
	}

    public static bool HasNorvitiaCode()
    {
        return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal
            );
    }

	/// <summary>
	/// True for WindowsUniversal, MacAppStore and PC.
	/// </summary>
	public static bool HasNoAds(){
		return( NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal
				|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore
				|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC
		); 
	}

    public static bool HasSharePuzzle()
    {
        return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS);
    }

    public static bool HasSavePuzzle()
    {
        return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon ||
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay ||
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS ||
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore ||
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC);
    }

    public static bool HasIapSalesItems() {
        return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS || 
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore ||
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay ||
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon);
    }

    public static bool IsWeb()
    {
        return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web;
    }

    /// <summary>
    /// systemMemorySize is in megabytes. A value of 0 or less is treated as unknown and does not
    /// count as low memory.
    /// </summary>
    public static bool IsLowMemoryDevice() {
		if(SystemInfo.systemMemorySize > 0 && SystemInfo.systemMemorySize < 520) {
			return true;
		}

		return false;
	}

	#region Norvitia Helper
	/// <summary>
	/// Any device model containing "iPhone" returns false first. Otherwise the pixel diagonal
	/// divided by FingerGestures.ScreenDPI gives inches, and the device counts as a tablet if the
	/// camera's width/height is at most 4:3 or the screen is 6 inches or more. For example,
	/// 2048x1536 has a 2560-pixel diagonal and a 1.333 ratio, so it passes on the ratio alone.
	/// </summary>
	public static bool IsTablet() {
		float x = Screen.width*Screen.width;
		float y = Screen.height*Screen.height;
		float diagonal = x + y;
		diagonal = Mathf.Sqrt(diagonal);

		if(SystemInfo.deviceModel.Contains("iPhone")
            || SystemInfo.deviceModel == "iPhone10,3"
            || SystemInfo.deviceModel == "iPhone10,6"
            || SystemInfo.deviceModel == "iPhone11,8"
            || SystemInfo.deviceModel == "iPhone11,2"
            || SystemInfo.deviceModel == "iPhone11,6"
            || SystemInfo.deviceModel == "iPhone12,1"
            || SystemInfo.deviceModel == "iPhone12,3"
            || SystemInfo.deviceModel == "iPhone12,5"
        ) {
			return false;
		}

		float inches = diagonal / FingerGestures.ScreenDPI;
		return ((float)Globals.CameraGame.pixelWidth / (float)Globals.CameraGame.pixelHeight) <= 1.3333334f || inches >= 6;
	}

	public static bool IsAspectRatio43andSmall() {
		// Height/width times 100 is truncated, so any ratio from 0.75 up to just under 0.76 gives
		// 75 and matches. For example, 768/1024 gives 75.
		int aspectRatio = (int)(((float)Screen.height / (float)Screen.width)*100.0f);
		int aspectRatio43and = (int)((3.0f / 4.0f) * 100.0f);
		// Also requires FitHeight on the first resolution override, which SetGameResolutionScale
		// sets for some screens. The tk2d camera must have at least one override.
		if (SceneMain.Instance.tk2dCameraGame.resolutionOverride[0].autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.FitHeight
			&& aspectRatio43and == aspectRatio
		) {
			return true;
		}
		return false;
	}

    public static bool HasUpdateMessage()
    {
        return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon ||
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay ||
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS ||
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore ||
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal);
    }

    public static bool IsNorvitiaPcBuild()
    {
        return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC);
    }

    /// <summary>
    /// Includes Web, unlike IsStandalonePcBuild. It decides whether ReplacePcBuildText swaps touch
    /// wording for mouse wording.
    /// </summary>
    public static bool IsPcBuild()
    {
        return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web
        );
    }

    public static bool IsStandalonePcBuild()
    {
        return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore
        );
    }

    public static bool IsRateBuild() {
		return ((NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay ||
			NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon ||
			NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS ||
			NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore ||
			NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal
			));
	}

	public static bool CanShowPrivacyPolicyMessage()
	{
		return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS
		);
	}

	public static bool CanShowPrivacyPolicyConsent()
	{
		return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS
		);
	}

	/// <summary>
	/// Picks the tk2d scale from the camera's pixel size, and the branches are checked in order.
	/// Known iPad sizes and any exact 3:4 height/width scale by height/768, so 2048x1536 gets 2.0
	/// and 800x600 gets 0.78125. The 1024x720 and 2048x1440 cases scale by height/720, giving 1.0
	/// and 2.0. Everything else uses FitHeight.
	/// </summary>
	public static void SetGameResolutionScale(Camera theCamera, tk2dCamera thetk2dCamera) {

		// This FitHeight setting only survives when the size matches none of the fixed-scale cases
		// below. The chain that follows always sets the mode again.
		if (theCamera.pixelHeight < 640) {
			thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.FitHeight;
		}

		if (
			(theCamera.pixelWidth == 1024 && theCamera.pixelHeight == 768) ||

			//RETINA HD
			(theCamera.pixelWidth == 2048 && theCamera.pixelHeight == 1536) ||
			(theCamera.pixelWidth == 2732 && theCamera.pixelHeight == 2048) || //12.9" iPad Pro - 2732 x 2048
			(theCamera.pixelWidth == 2224 && theCamera.pixelHeight == 1668) || //ipad pro 11 - 2224 x 1668
			(theCamera.pixelWidth == 2388 && theCamera.pixelHeight == 1668)    //ipad pro 11(3) - 2388 x 1668
			) {
			thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.None;
			thetk2dCamera.resolutionOverride[0].scale = (float)theCamera.pixelHeight / (float)768;

		} else if (((float)theCamera.pixelHeight / (float)theCamera.pixelWidth) == (3.0f / 4.0f)) {
			thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.None;
			thetk2dCamera.resolutionOverride[0].scale = (float)theCamera.pixelHeight / (float)768;
		} else if (theCamera.pixelWidth == 1024 && theCamera.pixelHeight == 720) {
			//FIRE TV GEN 3 is 1080 width but theCamera.pixelWidth is 1024 and height is 720
			thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.None;
			thetk2dCamera.resolutionOverride[0].scale = (float)theCamera.pixelHeight / (float)720;
        }
        else if (theCamera.pixelWidth == 2048 && theCamera.pixelHeight == 1440)
        {
			thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.None;
			thetk2dCamera.resolutionOverride[0].scale = (float)theCamera.pixelHeight / (float)720;
		} else {
			thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.FitHeight;
		} 
		// Applies the changed override to the camera immediately.
		thetk2dCamera.UpdateCameraMatrix();
	}
	#endregion
	
	#region string converter
	/// <summary>
	/// Any exception, from null, bad format or overflow, returns defaultValue. Parsing follows the
	/// current culture, which matters for decimal separators in TryParseFloat.
	/// </summary>
	public static int TryParseInt(string str, int defaultValue) {
		try
		{
			return int.Parse(str);
		}
		catch
		{
			return defaultValue;
		}
	}
	
	public static float TryParseFloat(string str, float defaultValue) {
		try
		{
			return float.Parse(str);
		}
		catch
		{
			return defaultValue;
		}
	}

	public static long TryParseLong(string str, long defaultValue) {
		try
		{
			return long.Parse(str);
		}
		catch
		{
			return defaultValue;
		}
	}
	#endregion



	#region check validity of the user input or variable
	/// <summary>
	/// check entered valid string
	/// </summary>
	/// <returns><c>true</c>, if valid string was ised, <c>false</c> otherwise.</returns>
	/// <param name="theString">The string.</param>
	/// <param name="minimumLength">Minimum length.</param>
	public static bool IsValidString(string theString, int minimumLength = 0){

		// Null, empty or whitespace-only text is rejected before the length test.
		if(string.IsNullOrEmpty(theString) || theString.Trim().Length == 0){
			return false;
		}

		// The length is measured untrimmed, so "  ab" passes a minimum of 3 because its length is
		// 4.
		if(theString.Length < minimumLength){
			return false;
		}

		return true;
	}


	#endregion
	#endregion




	#region anchor bounds fixer ( sourcecode )
		/// <summary>
		/// Resizes the item's collider, in the item's local space, to the meshes beneath it.
		/// Transforms in editorIgnoreBounds and children with their own colliders are excluded.
		/// </summary>
		public static void FixColliderBounds(tk2dUIItem item)
    {
        var ignore = new HashSet<Transform>(item.editorIgnoreBounds);

        var thisTransform = item.transform;
        var currentCollider = item.GetComponent<Collider>();
        var bounds = GetRendererBoundsInChildren(thisTransform, ignore, thisTransform, false);

        // Extra bounds are measured in the same local space. A result of zero size means no mesh
        // was found, and it is skipped rather than stretching the box toward the origin.
        foreach (var extraBound in item.editorExtraBounds)
        {
            if (extraBound != null)
            {
                var englobedBounds = GetRendererBoundsInChildren(thisTransform, ignore, extraBound, false);

                if (englobedBounds.size != Vector3.zero)
                {
                    bounds.Encapsulate(englobedBounds);
                }
            }
        }

        var boxCollider = currentCollider as BoxCollider;
        if (boxCollider != null)
        {
            // Only x and y come from the meshes. The box keeps its own depth and z centre.
            bounds.size = new Vector3(bounds.size.x, bounds.size.y, boxCollider.size.z);
            bounds.center = new Vector3(bounds.center.x, bounds.center.y, boxCollider.center.z);
            boxCollider.size = bounds.size;
            boxCollider.center = bounds.center;
        }

        var sphereCollider = currentCollider as SphereCollider;
        if (sphereCollider != null)
        {
            sphereCollider.center = new Vector3(bounds.center.x, bounds.center.y, 0.0f);
            // The sphere covers the larger of width and height. For example, bounds of 4x2 give
            // radius 2, with the centre flattened to z 0.
            sphereCollider.radius = 0.5f * Mathf.Max(bounds.size.x, bounds.size.y);
        }

    }

    /// <summary>
    /// The eight sign combinations of x, y and z. Multiplying a mesh's extents by each one and
    /// adding the centre yields every corner of its bounding box.
    /// </summary>
    private static readonly Vector3[] boxExtents = new Vector3[]
		{
			new Vector3(-1.0f, -1.0f, -1.0f),
			new Vector3(1.0f, -1.0f, -1.0f),
			new Vector3(-1.0f, 1.0f, -1.0f),
			new Vector3(1.0f, 1.0f, -1.0f),
			new Vector3(-1.0f, -1.0f, 1.0f),
			new Vector3(1.0f, -1.0f, 1.0f),
			new Vector3(-1.0f, 1.0f, 1.0f),
			new Vector3(1.0f, 1.0f, 1.0f),
		};

    /// <summary>
    /// Recursive step that widens minMax[0] (minimum) and minMax[1] (maximum) with every mesh
    /// corner, expressed in the root's local space. An ignored transform returns before its
    /// children are visited, so its whole subtree is excluded.
    /// </summary>
    private static void GetRendererBoundsInChildren(Matrix4x4 rootWorldToLocal, Vector3[] minMax, HashSet<Transform> ignoreItems, Transform t, bool includeAllChildren)
    {
        if (ignoreItems.Contains(t))
            return;

        var meshFilter = t.GetComponent<MeshFilter>();
        if (meshFilter != null && meshFilter.sharedMesh != null)
        {
            var localBounds = meshFilter.sharedMesh.bounds;
            // Maps from the mesh's local space to world space and then into the root's space, so
            // all corners share one frame.
            var localCorners = rootWorldToLocal * t.localToWorldMatrix;
            for (int i = 0; i < 8; i++)
            {
                var localSpaceCorner = localBounds.center + Vector3.Scale(localBounds.extents, boxExtents[i]);
                var worldSpaceCorner = localCorners.MultiplyPoint(localSpaceCorner);
                minMax[0] = Vector3.Min(minMax[0], worldSpaceCorner);
                minMax[1] = Vector3.Max(minMax[1], worldSpaceCorner);
            }
        }

        for (int c = 0; c < t.childCount; c++)
        {
            var child = t.GetChild(c);
            // Ignore items with colliders, they'll have their own bounds
            if (!includeAllChildren && child.GetComponent<Collider>() != null)
                continue;

            GetRendererBoundsInChildren(rootWorldToLocal, minMax, ignoreItems, child, includeAllChildren);
        }
    }

    /// <summary>
    /// minMax starts inverted, with the minimum at +float.MaxValue and the maximum at
    /// -float.MaxValue, so the first corner replaces both. If neither moved, no mesh was found and
    /// a zero-size Bounds at the origin is returned.
    /// </summary>
    private static Bounds GetRendererBoundsInChildren(Transform root, HashSet<Transform> ignoreItems, Transform transform, bool includeAllChildren)
    {
        var minSentinal = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        var maxSentinal = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        var minMax = new[] { maxSentinal, minSentinal };

        GetRendererBoundsInChildren(root.worldToLocalMatrix, minMax, ignoreItems, transform, includeAllChildren);

        var bounds = new Bounds();
        if (minMax[0] != maxSentinal && minMax[1] != minSentinal)
        {
            bounds.SetMinMax(minMax[0], minMax[1]);
        }

        return bounds;
    }

    /// <summary>
    /// The public entry point ignores nothing and includes children that have colliders, so every
    /// mesh in the hierarchy counts.
    /// </summary>
    public static Bounds GetRendererBoundsInChildren(Transform root, Transform transform)
    {
        var ignoreItems = new HashSet<Transform>();
        return GetRendererBoundsInChildren(root, ignoreItems, transform, true);
    }

	#endregion

	}
