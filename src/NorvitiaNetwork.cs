/*
 * Fetches remote text files over HTTPS and applies them to the game. The feed carries options,
 * pack lists, pack order, daily data, ad settings, and update and sale notices. The code file sets
 * progress values or grants packs, and a large puzzles text file is cached to disk. Each entry
 * point (CheckFeed, CheckCode, DownloadPuzzlesText) stops every running coroutine, then starts
 * DownloadFile plus a matching WaitFor coroutine; these share the single downloadingFile request
 * and hand its body to a Process method. Feed processing can schedule the puzzles download through
 * Invoke, while AskRate separately counts calls and shows a delayed rate prompt.
 */
using System;
using System.Collections;
using UnityEngine;

public class NorvitiaNetwork : MonoBehaviour
{
    /// <summary>
    /// Cached singleton reference, filled lazily by Instance; Awake does not assign it.
    /// </summary>
    private static NorvitiaNetwork s_Instance = null;

    public void Awake()
    {
        // Keeps this object alive across scene loads, so the cached instance and any coroutine
        // running on it survive a scene change.
        DontDestroyOnLoad(this.gameObject);
    }

    public static NorvitiaNetwork Instance
    {
        get
        {
            // On first access, or after the cached object was destroyed (Unity's overloaded ==
            // treats a destroyed object as null), searches the loaded scene for a NorvitiaNetwork.
            // If none exists the getter returns null, logging only in the editor.
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(NorvitiaNetwork)) as NorvitiaNetwork;

                if (s_Instance == null)
                {
                    if (Application.isEditor)
                    {
                        Debug.Log("Could not locate a NorvitiaNetwork object. You have to have exactly one NorvitiaNetwork in the scene.");
                    }
                }
            }
            return s_Instance;
        }
    }

    public const string ASKRATE_URL_IOS = "itms-apps://itunes.apple.com/app/idYOUR_IOS_APP_ID?action=write-review";
    public const string ASKRATE_URL_MACAPPSTORE = "macappstore://itunes.apple.com/us/app/jigsaw-puzzle-epic/idYOUR_MAC_APP_ID?ls=1&mt=12";
    public static string ASKRATE_URL_AMAZON = "http://www.amazon.com/gp/mas/dl/android?p=" + Globals.ANDROIDID;
    public static string ASKRATE_URL_ANDROID = "market://details?id=" + Globals.ANDROIDID;
    public const string ASKRATE_URL_WINDOWSUNIVERSAL = "http://www.puzzlestudio.example/mahjong/";
    /// <summary>
    /// Number of AskRate calls after which the rate prompt may appear; the comparison is &gt;=, so
    /// the seventh counted call is the first that can show it.
    /// </summary>
    public const int ASKRATE_COUNT = 7;
    public void AskRate(bool showMessage)
    {
        if (!Globals.IsRateBuild())
        {
            return;
        }

        // RateAskCount lives in the options and is not reset here. Once it reaches ASKRATE_COUNT,
        // every later call with showMessage shows the prompt again, as long as RateShow stays true
        // and OnlineOptions.showrating is at least 1.
        if (Globals.options.RateShow)
        {
            Globals.options.RateAskCount++;

            if (Globals.options.RateAskCount >= ASKRATE_COUNT && OnlineOptions.showrating >= 1 && showMessage)
            {
                // Stopping by name before starting keeps at most one delayed prompt pending when
                // AskRate is called again within the one-second delay.
                StopCoroutine("ThreadShowMessageBox");
                StartCoroutine("ThreadShowMessageBox");
            }
        }
    }

    private IEnumerator ThreadShowMessageBox()
    {
        // Waits one second before showing the rate box; a CheckFeed, CheckCode or
        // DownloadPuzzlesText call during this wait runs StopAllCoroutines and cancels the prompt.
        yield return new WaitForSeconds(1.0f);
        SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.RATE, "", "", "", "", null, false);
    }

    public string GetUrlRateReview()
    {
        string urlTarget = "";

        // Platforms without a case here (PC, Web, AmazonUnderground, None) leave urlTarget empty,
        // so callers receive an empty string.
        switch (NorvitiaPlatform.platformType)
        {
            case NorvitiaPlatform.PlatformType.GooglePlay:
                urlTarget = ASKRATE_URL_ANDROID;
                break;
            case NorvitiaPlatform.PlatformType.Amazon:
                urlTarget = ASKRATE_URL_AMAZON;
                break;
            case NorvitiaPlatform.PlatformType.iOS:
                urlTarget = ASKRATE_URL_IOS;
                break;
            case NorvitiaPlatform.PlatformType.WindowsUniversal:
                urlTarget = ASKRATE_URL_WINDOWSUNIVERSAL;
                break;
            case NorvitiaPlatform.PlatformType.MacAppStore:
                urlTarget = ASKRATE_URL_MACAPPSTORE;
                break;
        }

        return urlTarget;
    }

    public string GetFeedUrlPrefix()
    {
        // Base location for every feed file: OnlineOptions.feedurl, then FEED_URL_SUFFIX, then a
        // slash, so a feedurl ending in a slash yields the suffix as a subfolder.
        return OnlineOptions.feedurl + FEED_URL_SUFFIX + "/";
    }

    private string GetUrlCheckFeed()
    {
        string urlPlatform = "";

        // Platform tag placed before the file name; Web, AmazonUnderground and None get no tag and
        // request the untagged file name.
        switch (NorvitiaPlatform.platformType)
        {
            case NorvitiaPlatform.PlatformType.Amazon:
                urlPlatform = "amazon_";
                break;
            case NorvitiaPlatform.PlatformType.GooglePlay:
                urlPlatform = "android_";
                break;
            case NorvitiaPlatform.PlatformType.iOS:
                urlPlatform = "ios_";
                break;
            case NorvitiaPlatform.PlatformType.MacAppStore:
                urlPlatform = "macappstore_";
                break;
            case NorvitiaPlatform.PlatformType.PC:
                urlPlatform = "pc_";
                break;
            case NorvitiaPlatform.PlatformType.WindowsUniversal:
                urlPlatform = "windowsuniversal_";
                break;
        }

        // Example: GooglePlay with KulKar true gives the prefix plus android_full_feed.txt; iOS
        // with KulKar false gives the prefix plus ios_feed.txt.
        string urlTarget = GetFeedUrlPrefix() + urlPlatform + (Globals.options.KulKar ? "full_" : "") + "feed.txt";

        return urlTarget;
    }

    private string GetUrlCheckCode()
    {
        string urlPlatform = "";

        switch (NorvitiaPlatform.platformType)
        {
            case NorvitiaPlatform.PlatformType.Amazon:
                urlPlatform = "amazon_";
                break;
            case NorvitiaPlatform.PlatformType.GooglePlay:
                urlPlatform = "android_";
                break;
            case NorvitiaPlatform.PlatformType.iOS:
                urlPlatform = "ios_";
                break;
            case NorvitiaPlatform.PlatformType.MacAppStore:
                urlPlatform = "macappstore_";
                break;
            case NorvitiaPlatform.PlatformType.PC:
                urlPlatform = "pc_";
                break;
            case NorvitiaPlatform.PlatformType.WindowsUniversal:
                urlPlatform = "windowsuniversal_";
                break;
        }

        // Built the same way as the feed URL but ending in code.txt, for example the prefix plus
        // pc_code.txt on PC without KulKar.
        string urlTarget = GetFeedUrlPrefix() + urlPlatform + (Globals.options.KulKar ? "full_" : "") + "code.txt";

        return urlTarget;
    }

    public const string FEED_URL_SUFFIX = "jigsawpuzzleepic";
    /// <summary>
    /// Number of processed feeds, counted in PlayerPrefs under KEY_ADSCHECKUSAGE, that must be
    /// reached before ad sections from the feed are applied.
    /// </summary>
    public const int ADSCHECK_COUNT = 6;
    public const string KEY_ADSCHECKUSAGE = "FeedAdsCheckUsage";
    /// <summary>
    /// Starts one hour in the past so the first CheckFeed passes the 60-minute throttle
    /// immediately.
    /// </summary>
    private DateTime lastCheckTime = DateTime.Now.Subtract(new TimeSpan(1, 0, 0));
    public void CheckFeed(bool isNotStartup = false)
    {
        if (!Globals.HasNorvitiaFeed())
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        if (Globals.options == null)
        {
            return;
        }

        // Throttle: returns unless at least 60 minutes have passed since the last accepted check,
        // so a call made 59 minutes later is ignored.
        var diffMinutes = DateTime.Now.Subtract(lastCheckTime);
        if (diffMinutes.TotalMinutes < 60)
        {
            return;
        }

        // Stamped before the download starts, so a failed or rejected download still blocks
        // further checks for an hour.
        lastCheckTime = DateTime.Now;

        // Rewrites the shared OnlineOptions.feedurl itself, so the https form is kept for later
        // calls and for anything else using GetFeedUrlPrefix.
        if (OnlineOptions.feedurl.Contains("http://"))
        {
            OnlineOptions.feedurl = OnlineOptions.feedurl.Replace("http://", "https://");
        }

        string sURL = GetUrlCheckFeed();

        if (!string.IsNullOrEmpty(sURL))
        {
            // Stored for ProcessTextFile, which passes it to ProcessTextFilePacks; a call without
            // an argument counts as the startup check.
            isStartupCheck = !isNotStartup;

            Globals.Log("Checking Feed... ");

            // All coroutines share downloadingFile, so any running download, waiter or pending
            // rate prompt is stopped first. DownloadFile must start before the waiter:
            // StartCoroutine runs it up to its first yield at once, which assigns downloadingFile
            // before WaitForDownloadFeed begins checking it.
            StopAllCoroutines();
            StartCoroutine(DownloadFile(sURL));
            StartCoroutine(WaitForDownloadFeed());
        }
    }

    public void DownloadPuzzlesText()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        // Unlike CheckFeed, no feature flag or time throttle applies, and the file comes from the
        // asset bundle base URL instead of the feed location.
        string sURL = Globals.GetAssetBundleUrlConst() + "text/puzzles.txt";

        if (!string.IsNullOrEmpty(sURL))
        {
            // Same shared-request pattern as CheckFeed: stopping all coroutines cancels any feed
            // or code download still in progress.
            StopAllCoroutines();
            StartCoroutine(DownloadFile(sURL));
            StartCoroutine(WaitForDownloadPuzzlesText());
        }
    }

    public void CheckCode()
    {
        if (!Globals.HasNorvitiaCode())
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        string sURL = GetUrlCheckCode();

        if (!string.IsNullOrEmpty(sURL))
        {
            // Cancels any other download in progress, including an unfinished feed check, before
            // reusing downloadingFile.
            StopAllCoroutines();
            StartCoroutine(DownloadFile(sURL));
            StartCoroutine(WaitForDownloadCode());
        }
    }

    // Has to be IEnumerator so that it can be called with StartCoroutine
    private UnityEngine.Networking.UnityWebRequest downloadingFile;
    /// <summary>
    /// Set by CheckFeed and read later when the downloaded feed is processed.
    /// </summary>
    private bool isStartupCheck;
    /// <summary>
    /// Disposes any previous request, creates a GET for the HTTPS form of the URL, then yields
    /// until it completes; the waiter coroutines poll the shared field rather than this coroutine.
    /// </summary>
    IEnumerator DownloadFile(string file)
    {
        if (downloadingFile != null) downloadingFile.Dispose();
        downloadingFile = UnityEngine.Networking.UnityWebRequest.Get(Globals.GetHttpsUrl(file));
        yield return downloadingFile.SendWebRequest();
    }
    IEnumerator WaitForDownloadFeed()
    {
        bool finished = false;
        // Polls once per second until the request reports isDone; the error and body are read
        // before Dispose, which releases the request and its download handler.
        while (!finished)
        {
            if (downloadingFile != null)
            {
                yield return new WaitForSeconds(1.0f);

                if (downloadingFile != null && downloadingFile.isDone)
                {
                    string err = downloadingFile.error;
                    string sContent = String.IsNullOrEmpty(err) ? downloadingFile.downloadHandler.text : "";

                    finished = true;
                    downloadingFile.Dispose();
                    downloadingFile = null;

                    // Success needs a null error and a body without the text internal server error
                    // in any letter case; otherwise the failure is logged and nothing is applied.
                    if (err == null && sContent != null && !sContent.ToLower().Contains("internal server error"))
                    {
                        ProcessTextFile(sContent);
                    }
                    else
                    {
                        Globals.Log("Feed failed... " + err);
                    }
                }
            }
        }
    }

    IEnumerator WaitForDownloadCode()
    {
        bool finished = false;
        while (!finished)
        {
            if (downloadingFile != null)
            {
                yield return new WaitForSeconds(1.0f);

                if (downloadingFile != null && downloadingFile.isDone)
                {
                    string err2 = downloadingFile.error;
                    string sContent2 = String.IsNullOrEmpty(err2) ? downloadingFile.downloadHandler.text : "";

                    finished = true;
                    downloadingFile.Dispose();
                    downloadingFile = null;

                    // Same acceptance test as the feed, but failures are dropped without logging.
                    if (err2 == null && sContent2 != null && !sContent2.ToLower().Contains("internal server error"))
                    {
                        ProcessTextFileCode(sContent2);
                    }
                }
            }
        }
    }

    IEnumerator WaitForDownloadPuzzlesText()
    {
        bool finished = false;
        while (!finished)
        {
            if (downloadingFile != null)
            {
                yield return new WaitForSeconds(1.0f);

                if (downloadingFile != null && downloadingFile.isDone)
                {
                    string err = downloadingFile.error;
                    byte[] sContent = String.IsNullOrEmpty(err) ? downloadingFile.downloadHandler.data : null;
                    // The URL is captured before Dispose because ProcessTextFilePuzzles derives
                    // the cache path from it.
                    string sourceUrl = downloadingFile.url;

                    finished = true;
                    downloadingFile.Dispose();
                    downloadingFile = null;

                    // Bodies of 1,000,000 bytes or fewer are discarded, so a 999,999-byte response
                    // never reaches the cache; only larger ones are written.
                    if (err == null && sContent != null && sContent.Length > 1000 * 1000)
                    {
                        ProcessTextFilePuzzles(sourceUrl, sContent);
                    }
                }
            }
        }
    }
    
    private void ProcessTextFilePuzzles(string url, byte[] fileContents)
    {
        if (fileContents != null)
        {
            // The cache location is derived from the request URL, and its directory is created
            // before writing. Any exception is swallowed, so a failed step skips
            // UpdatePuzzleTextManager.
            var localPath = PackDownloadManager.GetCachedPath(url);
            try
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(localPath));
                System.IO.File.WriteAllBytes(localPath, fileContents);
                Globals.UpdatePuzzleTextManager();
            }
            catch (Exception)
            {
            }
        }
    }

    // Process downloaded file text
    private void ProcessTextFile(string fileContents)
    {
        if (fileContents != "")
        {
            // Clean lines
            fileContents = fileContents.Replace("\n\n", "\n");
            // The double-newline collapse runs once and before CR conversion, so blank lines can
            // remain; Split with StringSplitOptions.None keeps them as empty strings in the parse
            // below.
            fileContents = fileContents.Replace("\r\n", "\n");
            fileContents = fileContents.Replace("\r", "\n");

            // Split it down by lines
            string[] lines = fileContents.Split(new string[] { "\n" }, StringSplitOptions.None);

            // First line is just the text "Feed"
            // then lines that start with [ tell us what we're defining.
            // The lines that follow hold the data of the previously defined item

            string thisLine = "";
            string linePre = "";
            string lineData = "";

            string textAdInterstitial = "";
            string textAdBanner = "";
            string textPacks = "";
            string textOptions = "";
            string textPackOrder = "";
            string textDaily = "";

            // Starts at index 1 to skip the header line, and g is advanced inside the body so it
            // lands on the next bracketed line after each section. Example: lines Feed, [Options],
            // a=1, b=2, [Packs], x give textOptions as a=1 and b=2 joined by a newline, and
            // textPacks as x.
            for (int g = 1; g <= lines.GetUpperBound(0);)
            {
                linePre = lines[g];
                g++;

                if (linePre.StartsWith("[") && g <= lines.GetUpperBound(0))
                {
                    // Start of who knows how many lines of data we have to process
                    thisLine = lines[g];

                    lineData = "";
                    // Collects every following line up to the next line starting with [ or the end
                    // of the array; reaching the end clears thisLine and breaks out.
                    while (!thisLine.StartsWith("["))
                    {
                        // Separate the lines with \n
                        if (lineData != "")
                        {
                            lineData += "\n";
                        }

                        lineData += thisLine;

                        g++;

                        if (g > lines.GetUpperBound(0))
                        {
                            thisLine = "";
                            break;
                        }

                        thisLine = lines[g];
                    }
                }

                // Remove trailing line breaks
                while (lineData.EndsWith("\r") || lineData.EndsWith("\n"))
                {
                    // Strips trailing CR and LF characters left when blank lines closed the
                    // section.
                    lineData = lineData.Remove(lineData.Length - 1);
                }

                // Headers are matched by case-insensitive substring, so [AdBanner] fills
                // textAdBanner. One header can fill several buffers, and a later section with the
                // same keyword overwrites an earlier one.
                if (linePre.ToLower().Contains("interstitial"))
                {
                    textAdInterstitial = lineData;
                }

                if (linePre.ToLower().Contains("banner"))
                {
                    textAdBanner = lineData;
                }

                if (linePre.ToLower().Contains("packs"))
                {
                    textPacks = lineData;
                }

                if (linePre.ToLower().Contains("options"))
                {
                    textOptions = lineData;
                }

                if (linePre.ToLower().Contains("packorder"))
                {
                    textPackOrder = lineData;
                }
                if (linePre.ToLower().Contains("daily"))
                {
                    textDaily = lineData;
                }
            }

            // Options are applied first because the update, puzzles-text, cache-clear and sale
            // checks below read OnlineOptions after ProcessText has run on this feed's options
            // text.
            if (!string.IsNullOrEmpty(textOptions))
            {
                OnlineOptions.ProcessText(textOptions);
            }

            if (!string.IsNullOrEmpty(textPacks))
            {
                // Packs are processed before the sale handling below, which searches the pack
                // lists through FindItemInAnyPackDataGroupList.
                SceneMain.Instance.ThePacksBehaviour.ProcessTextFilePacks(textPacks, isStartupCheck);
            }

            if (!string.IsNullOrEmpty(textPackOrder))
            {
                SceneMain.Instance.ThePacksBehaviour.ProcessTextFilePackOrder(textPackOrder);
            }

            if (!string.IsNullOrEmpty(textDaily))
            {
                SceneMain.Instance.ThePacksBehaviour.ProcessTextFileDaily(textDaily);
            }

            // Shows the update notice once per announced version. Example: VERSIONCODE 40,
            // updatecheck 42 and LastUpdateCheck 0 show it and store 42, so later feeds still
            // announcing 42 stay silent; values of 1 or less never trigger it.
            if (OnlineOptions.updatecheck > 1 && Globals.VERSIONCODE < OnlineOptions.updatecheck && (Globals.options.LastUpdateCheck != OnlineOptions.updatecheck))
            {
                Globals.options.LastUpdateCheck = OnlineOptions.updatecheck;

                SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
                    Globals.textManager.GetText("MESSAGE NEW UPDATE"), Globals.textManager.GetText("OK"), "", "", null, false);
            }

            if (!string.IsNullOrEmpty(OnlineOptions.updatedpuzzlestext) && (Globals.options.LastUpdatedPuzzlesText != OnlineOptions.updatedpuzzlestext))
            {
                Globals.options.LastUpdatedPuzzlesText = OnlineOptions.updatedpuzzlestext;
                // Invoke defers the download by half a second, so this processing finishes before
                // DownloadPuzzlesText calls StopAllCoroutines and reuses downloadingFile.
                Invoke("DownloadPuzzlesText", 0.5f);
            }

            // Runs once per distinct clearpuzzlecache value, which is a comma list of puzzle IDs,
            // lowercased; the first dash-separated part of each ID names the pack folder.
            if (!string.IsNullOrEmpty(OnlineOptions.clearpuzzlecache) && (Globals.options.LastClearPuzzleCache != OnlineOptions.clearpuzzlecache))
            {
                Globals.options.LastClearPuzzleCache = OnlineOptions.clearpuzzlecache;
                var splittedPuzzleIDs = OnlineOptions.clearpuzzlecache.Trim().ToLower().Split(new string[] { "," },
                    StringSplitOptions.RemoveEmptyEntries);
                if (splittedPuzzleIDs != null)
                {
                    foreach (var puzzleID in splittedPuzzleIDs)
                    {
                        if (!string.IsNullOrEmpty(puzzleID))
                        {
                            var packIDTail = puzzleID.Split(new string[] { "-" },
                                StringSplitOptions.RemoveEmptyEntries);
                            if (packIDTail != null)
                            {
                                // Example: ID abc-12 deletes puzzles/abc/abc-12.jpg plus its
                                // -preview, -2x and -preview-2x variants from the cache.
                                PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/{0}/{1}.jpg", packIDTail[0], puzzleID)));
                                PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/{0}/{1}-preview.jpg", packIDTail[0], puzzleID)));
                                PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/{0}/{1}-2x.jpg", packIDTail[0], puzzleID)));
                                PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/{0}/{1}-preview-2x.jpg", packIDTail[0], puzzleID)));
                            }
                        }
                    }
                }
            }

            // With no stored sale message, the current one is recorded without a popup, so only a
            // later change shows one.
            if (string.IsNullOrEmpty(Globals.options.LastSaleMessage))
            {
                Globals.options.LastSaleMessage = OnlineOptions.salemessage2;
            }
            // LastSaleMessage is stored before parsing, so a message with fewer than four entries,
            // or one whose popup is blocked, is not retried on later feeds.
            if (!string.IsNullOrEmpty(OnlineOptions.salemessage2) && (Globals.options.LastSaleMessage != OnlineOptions.salemessage2))
            {
                Globals.options.LastSaleMessage = OnlineOptions.salemessage2;

                string msg = Globals.textManager.GetText("POPUP SALE");
                var splittedPopupSaleMessage = OnlineOptions.salemessage2.Trim().ToLower().Split(new string[] { "," },
                    StringSplitOptions.RemoveEmptyEntries);
                string percentageOff = "50";
                bool canShow = true;

                // At least four comma entries are required, and each entry is looked up as a pack
                // item. Entry n (1-based) fills placeholder (n) in the localized text, while an
                // unknown entry removes its placeholder and any trailing comma. Example:
                // p1,p2,p3,zz with zz unknown replaces (1) to (3) with pack names and drops (4).
                if (splittedPopupSaleMessage.GetUpperBound(0) >= 3)
                {
                    for (int g = 0; g <= splittedPopupSaleMessage.GetUpperBound(0); g++)
                    {
                        PackDataGroup foundPack = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList(splittedPopupSaleMessage[g].Trim());
                        if (foundPack != null)
                        {
                            if (!string.IsNullOrEmpty(foundPack.SalePercentage))
                            {
                                // The last found pack with a SalePercentage sets the value used
                                // for (%); otherwise it stays 50.
                                percentageOff = foundPack.SalePercentage;
                            }
                            msg = msg.Replace("(" + (g + 1) + ")", Globals.textManager.GetText("PACK " + foundPack.ID));

                            // On GooglePlay, any found pack priced 0 suppresses the whole popup.
                            if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay &&
                                foundPack.PriceDecimal == 0)
                            {
                                canShow = false;
                            }
                        }
                        else
                        {
                            msg = msg.Replace("(" + (g + 1) + "),", ""); // Remove the placeholder together with its trailing comma
                            msg = msg.Replace("(" + (g + 1) + ")", ""); // Remove any remaining placeholder
                        }
                    }

                    msg = msg.Replace("(%)", percentageOff);

                    if (canShow)
                    {
                        SceneMain.Instance.ThePopupMessageBehaviour.Show(msg, "star-list-on", false, false, null, 9f);
                    }
                }



            }

            // Add usage
            var usage = PlayerPrefs.GetInt(KEY_ADSCHECKUSAGE);
            // Counts every processed non-empty feed; PlayerPrefs.GetInt returns 0 when the key is
            // missing, so the first feed stores 1.
            usage++;
            SetAdCheckUsage(usage);

            // Ad sections are applied only from the sixth counted feed on and after 14 completed
            // puzzles; earlier feeds still count usage, but their ad text is dropped.
            if (usage >= ADSCHECK_COUNT && Globals.goalManager.NumCompletedPuzzles >= 14)
            {
                if (!string.IsNullOrEmpty(textAdInterstitial))
                {
                    SceneMain.Instance.TheNorvitiaAdInterstitial.ProcessTextFile(textAdInterstitial);
                }

                if (!string.IsNullOrEmpty(textAdBanner))
                {
                    SceneMain.Instance.TheNorvitiaAdBanner.ProcessTextFile(textAdBanner);
                }
            }
        }
    }

    /// <summary>
    /// Writes the counter read by ProcessTextFile; being public, it lets other code set or reset
    /// that count.
    /// </summary>
    public void SetAdCheckUsage(int checkUsage)
    {
        PlayerPrefs.SetInt(KEY_ADSCHECKUSAGE, checkUsage);
    }

    private void ProcessTextFileCode(string fileContents)
    {
        if (fileContents != "")
        {
            // Clean lines
            fileContents = fileContents.Replace("\n\n", "\n");
            fileContents = fileContents.Replace("\r\n", "\n");
            fileContents = fileContents.Replace("\r", "\n");

            // Split it down by lines
            string[] lines = fileContents.Split(new string[] { "\n" }, StringSplitOptions.None);

            bool showMessage = false;
            
            // Each line is a key=value pair with case-insensitive keys. Lines without = are
            // skipped, and text after a second = is ignored because only split[1] is read.
            for (int g = 0; g <= lines.GetUpperBound(0); g++)
            {
                string[] split = lines[g].Split(new string[] { "=" }, StringSplitOptions.None);

                if (split.GetUpperBound(0) >= 1)
                {
                    if (split[0].ToLower() == "pack")
                    {
                        // The pack ID is lowercased before lookup; an unknown ID does nothing and
                        // does not trigger the message.
                        PackDataGroup pack = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList(split[1].ToLower());
                        if (pack != null)
                        {
                            SceneMain.Instance.TheBuyBehaviour.PurchasedPack(pack, false, true);
                            showMessage = true;
                        }
                    }

                    if (split[0].ToLower() == "stars")
                    {
                        // Stars and both completion counters are overwritten with the parsed
                        // value, not added to, with the current value passed to TryParseInt as the
                        // fallback; the message flag is set even if the value did not parse.
                        Globals.options.StarsCount = Globals.TryParseInt(split[1], Globals.options.StarsCount);
                        showMessage = true;
                    }

                    if (split[0].ToLower() == "completedpuzzles")
                    {
                        Globals.goalManager.NumCompletedPuzzles = Globals.TryParseInt(split[1], Globals.goalManager.NumCompletedPuzzles);
                        showMessage = true;
                    }

                    if (split[0].ToLower() == "completeddailyexclusives")
                    {
                        Globals.goalManager.NumDailyExclusiveCompletedPuzzles = Globals.TryParseInt(split[1], Globals.goalManager.NumDailyExclusiveCompletedPuzzles);
                        showMessage = true;
                    }
                }
            }

            // One confirmation for the whole file, shown only if at least one pack, stars or
            // completion line was applied.
            if (showMessage)
            {
                SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, "Updated!", Globals.textManager.GetText("OK"), "", "", null, false);
            }
        }
    }
}
