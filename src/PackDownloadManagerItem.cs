/*
 * Mutable record of one texture request: its URL, target pack data and tile, mode flags and
 * callbacks, plus the retry count and progress that PackDownloadManager updates while polling.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class PackDownloadManagerItem
{
    /// <summary>
    /// Non-null while a request is active; the manager treats null as a free slot.
    /// </summary>
    public UnityWebRequest wwwDownload;
    /// <summary>
    /// May be rewritten to a fallback base URL on later retries.
    /// </summary>
    public string url;
    public PackDataBase packDataBase;
    public PackBase packBase;
    public bool isPreview;
    public bool isFeatured;
    public bool isDownloadOnly;
    public bool isDontProcess;
    public Action<PackDataBase> onComplete;
    public Action onFailed;
    public Action<float> onDownloadUpdate;
    public Action<Texture2D> onGetTexture;
    public int retryCount;
    /// <summary>
    /// Starts at 0, so a progress of 0 is never reported.
    /// </summary>
    public float previousProgress;
    public bool isCustom;

    public PackDownloadManagerItem(string theURL, PackDataBase pdb, PackBase pb, bool theIsPreview, bool theIsFeatured, bool theIsRecommended, bool theIsDownloadOnly, bool theIsDontProcess, Action<PackDataBase> theOnComplete, Action theOnFailed, Action<float> theOnDownloadUpdate, Action<Texture2D> theOnGetTexture, bool theIsCustom)
    {
        url = theURL;
        packDataBase = pdb;
        packBase = pb;
        isPreview = theIsPreview;
        isFeatured = theIsFeatured;
        isDownloadOnly = theIsDownloadOnly;
        isDontProcess = theIsDontProcess;
        onComplete = theOnComplete;
        onFailed = theOnFailed;
        onDownloadUpdate = theOnDownloadUpdate;
        onGetTexture = theOnGetTexture;
        isCustom = theIsCustom;
    }
}
