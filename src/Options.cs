/*
 * Holds the player's preferences and progress counters as instance fields and persists them under
 * keys with the "s.o." prefix. Save writes every field with no save type. Load reads them back for
 * a given save type, passing a merge rule for some keys (OverwriteWith.Lowest or Highest, or the
 * TextMergeLongest callback) and pinning others to the local store. StarsCount is not a plain
 * field: it is kept as a list of increments whose sum is the total, and only that sum is saved.
 * Load also clears UseGameSocial one time, guarded by resetMacOsGameCenter.
 */
using System.Collections.Generic;

public class Options
{
    public bool FirstLaunch = true;
    public bool FirstCloudSync = true;
    public bool FirstRotation = true;
    /// <summary>
    /// Increments whose sum is StarsCount; after any set on a non-empty list it holds no more than
    /// 20 entries.
    /// </summary>
    private List<int> ListStarsCount = new List<int>();
    /// <summary>
    /// Shared by the field initializers and the Load fallbacks so both use the same default
    /// volumes.
    /// </summary>
    const float DefaultSoundVolume = 0.65f;
    const float DefaultMusicVolume = 0.4f;
    public float SoundVolume = DefaultSoundVolume;
    public float MusicVolume = DefaultMusicVolume;
    public int RateAskCount = 0;
    public bool RateShow = true;
    public bool DidRate = false;
    /// <summary>
    /// -1 is both the initial value and the Load fallback for the four notification ids.
    /// </summary>
    public int AndroidDailyNotificationId = -1;
    public int AndroidWeeklyNotificationId = -1;
    public int AndroidWeeklyNotificationId10 = -1;
    public int AndroidWeeklyNotificationId14 = -1;
    public string Language = "";
    public bool KulKar = false;
    public bool KulFyr = false;
    public string ShownUpdateMessage = "";
    public int StarsCount
    {
        get
        {
            // Sum of all increments, recomputed on every read; an empty list gives 0.
            int returnInt = 0;
            for (int i = 0; i < ListStarsCount.Count; i++)
            {
                returnInt += ListStarsCount[i];
            }
            return returnInt;
        }
        set
        {
            // The first set on an empty list stores the value as two halves, plus 1 for an odd
            // value, so the sum matches: 7 becomes [3, 3, 1] and 0 becomes [0, 0].
            if (ListStarsCount.Count == 0)
            {
                int diff = value;
                ListStarsCount.Add(diff / 2);
                ListStarsCount.Add(diff / 2);
                
                if (diff % 2 != 0) //odd number
                {
                    ListStarsCount.Add(1);
                }
            }
            else
            {
                // Later sets append only the difference from the current sum: with a total of 7,
                // setting 10 appends 3, setting 4 appends -3, and setting 7 again appends 0.
                int currentTotal = StarsCount;
                int diff = value - currentTotal;
                ListStarsCount.Add(diff);
                
                // Caps the list at 20 by folding the oldest entry into the next one, which removes
                // an entry without changing the sum: [3, 3, 1, …] becomes [6, 1, …].
                if (ListStarsCount.Count > 20)
                {
                    ListStarsCount[1] += ListStarsCount[0];
                    ListStarsCount.RemoveAt(0);
                }
            }
        }
    }
    public bool PieceShadow = false;
    public bool PuzzlePreview = false;
    public bool ShowTime = false;
    public int PieceSet = 0;
    public string Background = "";
    public string InProgress = "";
    public string PreviousProgress = "";
    public bool OrganizedScatter = true;
    public bool Notifications = true;
    public bool TutorialPuzzleMenuShown = false;
    public bool TutorialPuzzleMenuClicked = false;
    public string PreviousDaily = "";
    public string LastOpenedPacks = "";
    public string BoughtPacks = "";
    public int InstallDate = -1;
    public int LastPlayedDate = -1;
    public int DaysPlayed = -1;
    public float LastShownFullscreenAd = -1f;
    public bool UseGameSocial = false;
    public bool ResetFullscreen = false;
    public int LastUpdateCheck = -1;
    public string LastSaleMessage = "";
    public string CurrentCustomDailys = "";
    public string LastUpdatedPuzzlesText = "";
    public string LastClearPuzzleCache = "";
    public int SortPuzzles = 0;
    public int LastUsedPuzzleSize = 5;
    public bool LastUsedRotation = false;
    public bool LargePuzzleArea = false;
    public bool FadeOutPiecesWhenCompleted = true;
    public bool askedAdsConsent = false;
    public int CustomCount = 1;

    public bool resetMacOsGameCenter = false;
    public bool resetMacOsWindow = false;


    public int cleanSaveLocal = 0;
    public int cleanSaveCloud = 0;
    public int cleanSaveNorvitiaAccounts = 0;
    
    public bool foundSecret = false;
    
    
    
    /// <summary>
    /// Writes each field without a save type argument, leaving the destination to the save layer.
    /// StarsCount is written as its summed total, so the increment list itself is not stored.
    /// </summary>
    public void Save()
    {
        NorvitiaSave.SetBool("s.o.FirstLaunch", FirstLaunch);
        NorvitiaSave.SetBool("s.o.FirstCloudSync", FirstCloudSync);
        NorvitiaSave.SetBool("s.o.FirstRotation", FirstRotation);
        NorvitiaSave.SetFloat("s.o.MusicVolume", MusicVolume);
        NorvitiaSave.SetFloat("s.o.SoundVolume", SoundVolume);
        NorvitiaSave.SetInt("s.o.RateAskCount", RateAskCount);
        NorvitiaSave.SetBool("s.o.RateShow", RateShow);
        NorvitiaSave.SetInt("s.o.AndroidDailyNotificationId", AndroidDailyNotificationId);
        NorvitiaSave.SetInt("s.o.AndroidWeeklyNotificationId", AndroidWeeklyNotificationId);
        NorvitiaSave.SetInt("s.o.AndroidWeeklyNotificationId10", AndroidWeeklyNotificationId10);
        NorvitiaSave.SetInt("s.o.AndroidWeeklyNotificationId14", AndroidWeeklyNotificationId14);
        NorvitiaSave.SetString("s.o.Language", Language);
        NorvitiaSave.SetBool("s.o.DidRate", DidRate);
        NorvitiaSave.SetBool("s.o.KulKar", KulKar);
        NorvitiaSave.SetBool("s.o.KulFyr", KulFyr);
        NorvitiaSave.SetString("s.o.ShownUpdateMessage", ShownUpdateMessage);
        NorvitiaSave.SetInt("s.o.StarsCount", StarsCount);
        NorvitiaSave.SetBool("s.o.PieceShadow", PieceShadow);
        NorvitiaSave.SetBool("s.o.PuzzlePreview", PuzzlePreview);
        NorvitiaSave.SetBool("s.o.ShowTime", ShowTime);
        NorvitiaSave.SetInt("s.o.PieceSet", PieceSet);
        NorvitiaSave.SetString("s.o.Background", Background);
        NorvitiaSave.SetString("s.o.InProgress", InProgress);
        NorvitiaSave.SetString("s.o.PreviousProgress", PreviousProgress);
        NorvitiaSave.SetBool("s.o.OrganizedScatter", OrganizedScatter);
        NorvitiaSave.SetBool("s.o.Notifications", Notifications);
        NorvitiaSave.SetBool("s.o.TutorialPuzzleMenuShown", TutorialPuzzleMenuShown);
        NorvitiaSave.SetBool("s.o.TutorialPuzzleMenuClicked", TutorialPuzzleMenuClicked);
        NorvitiaSave.SetString("s.o.LastOpenedPacks", LastOpenedPacks);
        NorvitiaSave.SetInt("s.o.InstallDate", InstallDate);
        NorvitiaSave.SetInt("s.o.LastPlayedDate", LastPlayedDate);
        NorvitiaSave.SetInt("s.o.DaysPlayed", DaysPlayed);
        NorvitiaSave.SetString("s.o.BoughtPacks", BoughtPacks);
        NorvitiaSave.SetString("s.o.PreviousDaily", PreviousDaily);
        NorvitiaSave.SetFloat("s.o.LastShownFullscreenAd", LastShownFullscreenAd);
        NorvitiaSave.SetBool("s.o.UseGameSocial", UseGameSocial);
        NorvitiaSave.SetBool("s.o.ResetFullscreen", ResetFullscreen);
        NorvitiaSave.SetInt("s.o.LastUpdateCheck", LastUpdateCheck);
        NorvitiaSave.SetString("s.o.LastSaleMessage", LastSaleMessage);
        NorvitiaSave.SetString("s.o.CurrentCustomDailys", CurrentCustomDailys);
        NorvitiaSave.SetString("s.o.LastUpdatedPuzzlesText", LastUpdatedPuzzlesText);
        NorvitiaSave.SetString("s.o.LastClearPuzzleCache", LastClearPuzzleCache);
        NorvitiaSave.SetInt("s.o.SortPuzzles", SortPuzzles);
        NorvitiaSave.SetInt("s.o.LastUsedPuzzleSize", LastUsedPuzzleSize);
        NorvitiaSave.SetBool("s.o.LastUsedRotation", LastUsedRotation);
        NorvitiaSave.SetBool("s.o.LargePuzzleArea", LargePuzzleArea);
        NorvitiaSave.SetBool("s.o.FadeOutPiecesWhenCompleted", FadeOutPiecesWhenCompleted);
        NorvitiaSave.SetInt("s.o.CustomCount", CustomCount);

        NorvitiaSave.SetBool("s.o.askedAdsConsent", askedAdsConsent);

        NorvitiaSave.SetBool("s.o.resetMacOsGameCenter", resetMacOsGameCenter);
        NorvitiaSave.SetBool("s.o.resetMacOsWindow", resetMacOsWindow);

        NorvitiaSave.SetInt("s.o.cleanSaveLocal", cleanSaveLocal);
        NorvitiaSave.SetInt("s.o.cleanSaveCloud", cleanSaveCloud);
        NorvitiaSave.SetInt("s.o.cleanSaveNorvitiaAccounts", cleanSaveNorvitiaAccounts);
        
        NorvitiaSave.SetBool("s.o.foundSecret", foundSecret);
    }

    /// <summary>
    /// saveType goes to the reads that can come from the chosen store. Keys read with
    /// SaveType.Local ignore the argument, and the notification ids and LargePuzzleArea omit the
    /// type entirely.
    /// </summary>
    public void Load(NorvitiaSave.SaveType saveType)
    {
        // FirstLaunch, FirstCloudSync, FirstRotation, RateShow and InstallDate pass
        // OverwriteWith.Lowest, while RateAskCount, DidRate, StarsCount and the two tutorial flags
        // pass Highest.
        FirstLaunch = NorvitiaSave.GetBool("s.o.FirstLaunch", true, saveType, NorvitiaSave.OverwriteWith.Lowest);
        FirstCloudSync = NorvitiaSave.GetBool("s.o.FirstCloudSync", true, saveType, NorvitiaSave.OverwriteWith.Lowest);
        FirstRotation = NorvitiaSave.GetBool("s.o.FirstRotation", true, saveType, NorvitiaSave.OverwriteWith.Lowest);
        MusicVolume = NorvitiaSave.GetFloat("s.o.MusicVolume", DefaultMusicVolume, saveType);
        SoundVolume = NorvitiaSave.GetFloat("s.o.SoundVolume", DefaultSoundVolume, saveType);
        RateAskCount = NorvitiaSave.GetInt("s.o.RateAskCount", 0, saveType, NorvitiaSave.OverwriteWith.Highest);
        RateShow = NorvitiaSave.GetBool("s.o.RateShow", true, saveType, NorvitiaSave.OverwriteWith.Lowest);
        AndroidDailyNotificationId = NorvitiaSave.GetInt("s.o.AndroidDailyNotificationId", -1);
        AndroidWeeklyNotificationId = NorvitiaSave.GetInt("s.o.AndroidWeeklyNotificationId", -1);
        AndroidWeeklyNotificationId10 = NorvitiaSave.GetInt("s.o.AndroidWeeklyNotificationId10", -1);
        AndroidWeeklyNotificationId14 = NorvitiaSave.GetInt("s.o.AndroidWeeklyNotificationId14", -1);
        // These fallbacks differ from the field initializers: Language becomes "default" and
        // ShownUpdateMessage becomes "y" when nothing is saved.
        Language = NorvitiaSave.GetString("s.o.Language", "default", NorvitiaSave.SaveType.Local);
        DidRate = NorvitiaSave.GetBool("s.o.DidRate", false, saveType, NorvitiaSave.OverwriteWith.Highest);
        ShownUpdateMessage = NorvitiaSave.GetString("s.o.ShownUpdateMessage", "y", NorvitiaSave.SaveType.Local);
        // Assigns through the setter: on a fresh instance this seeds the increment list from the
        // loaded total, and on an instance that was already loaded it appends the difference
        // instead.
        StarsCount = NorvitiaSave.GetInt("s.o.StarsCount", 0, saveType, NorvitiaSave.OverwriteWith.Highest);
        PieceShadow = NorvitiaSave.GetBool("s.o.PieceShadow", false, saveType);
        PuzzlePreview = NorvitiaSave.GetBool("s.o.PuzzlePreview", false, saveType);
        ShowTime = NorvitiaSave.GetBool("s.o.ShowTime", false, saveType);
        PieceSet = NorvitiaSave.GetInt("s.o.PieceSet", 0, saveType);
        Background = NorvitiaSave.GetString("s.o.Background", Globals.OPTION_DEFAULT_BACKGROUND, saveType);
        InProgress = NorvitiaSave.GetString("s.o.InProgress", "", NorvitiaSave.SaveType.Local);
        PreviousProgress = NorvitiaSave.GetString("s.o.PreviousProgress", "", NorvitiaSave.SaveType.Local);
        OrganizedScatter = NorvitiaSave.GetBool("s.o.OrganizedScatter", true, saveType);
        Notifications = NorvitiaSave.GetBool("s.o.Notifications", true, saveType);
        TutorialPuzzleMenuShown = NorvitiaSave.GetBool("s.o.TutorialPuzzleMenuShown", false, saveType, NorvitiaSave.OverwriteWith.Highest);
        TutorialPuzzleMenuClicked = NorvitiaSave.GetBool("s.o.TutorialPuzzleMenuClicked", false, saveType, NorvitiaSave.OverwriteWith.Highest);
        LastOpenedPacks = NorvitiaSave.GetString("s.o.LastOpenedPacks", "", NorvitiaSave.SaveType.Local);
        // The fallback is today's date, so a first load records the install as today; the Lowest
        // rule is passed with it.
        InstallDate = NorvitiaSave.GetInt("s.o.InstallDate", Globals.GetTodaysDateAsInt(), saveType, NorvitiaSave.OverwriteWith.Lowest);
        LastPlayedDate = NorvitiaSave.GetInt("s.o.LastPlayedDate", -1, saveType);
        // DaysPlayed falls back to 0 on load, although its initializer is -1.
        DaysPlayed = NorvitiaSave.GetInt("s.o.DaysPlayed", 0, saveType);
        // Both string lists merge through TextMergeLongest, which keeps whichever of the two
        // strings is longer.
        BoughtPacks = NorvitiaSave.GetString("s.o.BoughtPacks", "", saveType, TextMergeLongest);
        PreviousDaily = NorvitiaSave.GetString("s.o.PreviousDaily", "", saveType, TextMergeLongest);
        // The fallback is the current time in seconds, so with nothing saved the last fullscreen
        // ad counts as shown at load time.
        LastShownFullscreenAd = NorvitiaSave.GetFloat("s.o.LastShownFullscreenAd", Globals.GetDateTimeNowAsSecs(), NorvitiaSave.SaveType.Local);
        UseGameSocial = NorvitiaSave.GetBool("s.o.UseGameSocial", false, NorvitiaSave.SaveType.Local);
        ResetFullscreen = NorvitiaSave.GetBool("s.o.ResetFullscreen", false, NorvitiaSave.SaveType.Local);
        // The fallback is the running version code, so an install with no saved value starts at
        // the current version.
        LastUpdateCheck = NorvitiaSave.GetInt("s.o.LastUpdateCheck", Globals.VERSIONCODE, NorvitiaSave.SaveType.Local);
        LastSaleMessage = NorvitiaSave.GetString("s.o.LastSaleMessage", "", NorvitiaSave.SaveType.Local);
        CurrentCustomDailys = NorvitiaSave.GetString("s.o.CurrentCustomDailys", "", NorvitiaSave.SaveType.Local);
        LastUpdatedPuzzlesText = NorvitiaSave.GetString("s.o.LastUpdatedPuzzlesText", "", NorvitiaSave.SaveType.Local);
        LastClearPuzzleCache = NorvitiaSave.GetString("s.o.LastClearPuzzleCache", "", NorvitiaSave.SaveType.Local);
        SortPuzzles = NorvitiaSave.GetInt("s.o.SortPuzzles", 0, saveType);
        LastUsedPuzzleSize = NorvitiaSave.GetInt("s.o.LastUsedPuzzleSize", 5, NorvitiaSave.SaveType.Local);
        LastUsedRotation = NorvitiaSave.GetBool("s.o.LastUsedRotation", false, NorvitiaSave.SaveType.Local);
        // Read without a save type. The fallback is true on devices that Globals.IsTablet reports
        // as not tablets and false on tablets.
        LargePuzzleArea = NorvitiaSave.GetBool("s.o.LargePuzzleArea", !Globals.IsTablet());
        FadeOutPiecesWhenCompleted = NorvitiaSave.GetBool("s.o.FadeOutPiecesWhenCompleted", true, saveType);
        CustomCount = NorvitiaSave.GetInt("s.o.CustomCount", 1, NorvitiaSave.SaveType.Local);

        // Read from the local store only, yet still given the Highest rule.
        askedAdsConsent = NorvitiaSave.GetBool("s.o.askedAdsConsent", false, NorvitiaSave.SaveType.Local, NorvitiaSave.OverwriteWith.Highest);

        resetMacOsGameCenter = NorvitiaSave.GetBool("s.o.resetMacOsGameCenter", false, NorvitiaSave.SaveType.Local);
        resetMacOsWindow = NorvitiaSave.GetBool("s.o.resetMacOsWindow", false, NorvitiaSave.SaveType.Local);

        // The three cleanSave counters are read locally and fall back to 0.
        cleanSaveLocal = NorvitiaSave.GetInt("s.o.cleanSaveLocal", 0, NorvitiaSave.SaveType.Local);
        cleanSaveCloud = NorvitiaSave.GetInt("s.o.cleanSaveCloud", 0, NorvitiaSave.SaveType.Local);
        cleanSaveNorvitiaAccounts = NorvitiaSave.GetInt("s.o.cleanSaveNorvitiaAccounts", 0, NorvitiaSave.SaveType.Local);
        
        foundSecret = NorvitiaSave.GetBool("s.o.foundSecret", false, NorvitiaSave.SaveType.Local);
        
        // KulKar and KulFyr are read last, with saveType and the Highest rule.
        KulKar = NorvitiaSave.GetBool("s.o.KulKar", false, saveType, NorvitiaSave.OverwriteWith.Highest);
        KulFyr = NorvitiaSave.GetBool("s.o.KulFyr", false, saveType, NorvitiaSave.OverwriteWith.Highest);

        // This runs after UseGameSocial is loaded, so the load cannot overwrite the reset. Once a
        // Save stores the true flag, later loads skip this block and UseGameSocial keeps its saved
        // value.
        if (!resetMacOsGameCenter)
        {
            resetMacOsGameCenter = true;
            UseGameSocial = false;
        }
    }
    
    /// <summary>
    /// Picks the longer string, and on equal length returns cloudString: "ab" local against "xy"
    /// cloud gives "xy", while "abc" against "xy" gives "abc". It reads Length on both arguments,
    /// so neither may be null.
    /// </summary>
    public string TextMergeLongest(string localString, string cloudString)
    {
        if (localString.Length == cloudString.Length)
        {
            return cloudString;
        }
        if (localString.Length > cloudString.Length)
        {
            return localString;
        }
        return cloudString;
    }
}
