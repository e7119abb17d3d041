/*
 * Queues texture requests by URL and serves them through three slots polled every frame.
 * DownloadItem ignores empty URLs and URLs already queued or in a slot. When a slot is free it
 * takes the head of listDownloads and, if the request is still wanted, serves it from the disk
 * cache under persistentDataPath, then from a bundled Resources asset, and only otherwise starts a
 * web request through AssetBundleManager. Finished downloads are checked, cached, passed to
 * onGetTexture and ProcessTexture, then onComplete; errors requeue the item until MAX_RETRIES is
 * passed, then onFailed runs. ProcessTexture puts the texture on the tile or pack data, and
 * CleanupTexturePreviewLoad unloads empty preview loads once everything is idle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class PackDownloadManager : MonoBehaviour
{
    /// <summary>
    /// FailedItem gives up once retryCount exceeds this, so an item gets six failed attempts before
    /// onFailed runs.
    /// </summary>
    public const int MAX_RETRIES = 5;
    /// <summary>
    /// Also used by CheckTexture as the minimum texture width and height, 100 pixels.
    /// </summary>
    public const int CLEAN_MEMORY = 100;

    /// <summary>
    /// FIFO queue; retried items are appended at the end, while items with an undecodable cache
    /// file go back to the front.
    /// </summary>
    public List<PackDownloadManagerItem> listDownloads = new List<PackDownloadManagerItem>();
    /// <summary>
    /// A slot is free when it is null or its item has no active request.
    /// </summary>
    private PackDownloadManagerItem thread1;
    private PackDownloadManagerItem thread2;
    private PackDownloadManagerItem thread3;
    /// <summary>
    /// Last item that received a main texture; its TextureMain is cleared when the next main
    /// texture arrives, so only one is held.
    /// </summary>
    private PackDownloadManagerItem previousItem;
    /// <summary>
    /// Counts completed downloads that finish while at least 20 requests are still queued.
    /// </summary>
    private int cleanMemoryCounter;


    /// <summary>
    /// When the URL is already queued or active, the new request and its callbacks are dropped and
    /// only the existing item's callbacks will run.
    /// </summary>
    public void DownloadItem(string URL, PackDataBase pdb, PackBase pb, bool isPreview, bool isFeatured, bool isRecommended, bool isDownloadOnly, bool isDontProcess, Action<PackDataBase> onComplete, Action onFailed, Action<float> onDownloadUpdate, Action<Texture2D> onGetTexture, bool isCustom)
    {
        if (string.IsNullOrEmpty(URL))
        {
            return;
        }
        PackDownloadManagerItem existingItem = FindPackDownloadManagerItem(URL);
        if (existingItem == null)
        {
            listDownloads.Add(new PackDownloadManagerItem(URL, pdb, pb, isPreview, isFeatured, isRecommended, isDownloadOnly, isDontProcess, onComplete, onFailed, onDownloadUpdate, onGetTexture, isCustom));
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public virtual void Update()
    {
        // All three slots are polled only while there is queued or active work.
        if (listDownloads.Count > 0 || thread1 != null || thread2 != null || thread3 != null)
        {
            UpdateItem(ref thread1);
            UpdateItem(ref thread2);
            UpdateItem(ref thread3);
        }
    }

    /// <summary>
    /// Advances one slot a step per frame. The slot field is passed by ref, so assigning
    /// currentItem fills or frees that field directly. Any exception drops the item without calling
    /// onFailed.
    /// </summary>
    private void UpdateItem(ref PackDownloadManagerItem currentItem)
    {
        try
        {
            if (currentItem == null || currentItem.wwwDownload == null)
            {
                if (listDownloads.Count > 0)
                {
                    currentItem = listDownloads[0];
                    listDownloads.Remove(currentItem);

                    if (currentItem != null)
                    {
                        // The item proceeds if it is a main texture, a featured tile that is
                        // active, a download-only preview, a custom item, a preview whose active
                        // tile passes the position check, or a preview or featured item for the
                        // selected pack data. Otherwise it falls to the discard branch below.
                        if (!currentItem.isPreview && !currentItem.isFeatured || (currentItem.isFeatured && currentItem.packBase.gameObject.activeInHierarchy) || (currentItem.isPreview && currentItem.isDownloadOnly) || currentItem.isCustom || (currentItem.isPreview && currentItem.packBase.gameObject.activeInHierarchy && SceneMain.Instance.ThePacksBehaviour.CheckLoadTexturePosition(currentItem.packBase.trans.position)) || ((currentItem.isPreview || currentItem.isFeatured) && currentItem.packDataBase == SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem))
                        {
                            // Every request except a plain main texture bypasses the download
                            // manager.
                            bool shouldBypassDownloadManager = currentItem.isFeatured || currentItem.isPreview || currentItem.isDownloadOnly || currentItem.isDontProcess;


                            string cachedPath = GetCachedPath(currentItem.url);
                            if (IsCached(cachedPath))
                            {
                                // Download-only items only need the file to exist, so the cached
                                // bytes are not decoded.
                                if (currentItem.isDownloadOnly == false)
                                {
                                    byte[] data = File.ReadAllBytes(cachedPath);
                                    // A 1x1 placeholder; LoadImage resizes it to the image's real
                                    // size.
                                    Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
                                    if (!texture.LoadImage(data))
                                    {
                                        // A cache file that does not decode (cut short or corrupt)
                                        // is deleted and the request queued again, so it is
                                        // fetched anew.
                                        DeleteCachedFile(cachedPath);
                                        listDownloads.Insert(0, currentItem);
                                        currentItem = null;
                                        return;
                                    }
                                    data = null;
                                    if (currentItem.isFeatured || currentItem.isPreview)
                                    {
                                        // Previews and featured images are uploaded and made
                                        // non-readable, which frees the CPU-side copy.
                                        texture.Apply(false, true);
                                    }
                                    if (currentItem.onGetTexture != null)
                                    {
                                        currentItem.onGetTexture(texture);
                                    }
                                    if (!currentItem.isDontProcess)
                                    {
                                        ProcessTexture(texture, currentItem);
                                    }
                                    if (currentItem.onComplete != null)
                                    {
                                        currentItem.onComplete(currentItem.packDataBase);
                                    }
                                    currentItem = null;
                                }
                                else
                                {
                                    if (currentItem.onComplete != null)
                                    {
                                        currentItem.onComplete(currentItem.packDataBase);
                                    }
                                    currentItem = null;
                                }
                                CleanupTexturePreviewLoad();
                                return;
                            }

                            Texture2D returnTexture = null;
                            // Looks for a bundled Resources TextAsset at the stripped, lower-cased
                            // URL plus .jpg. Example: a URL ending in Pack1/Img.jpg after the base
                            // becomes pack1/img.jpg.
                            TextAsset file = (Resources.Load(GetResourcePath(currentItem.url) + ".jpg", typeof(TextAsset))) as TextAsset;
                            if (file != null)
                            {
                                returnTexture = new Texture2D(1, 1, TextureFormat.RGB24, false);
                                returnTexture.name = file.name;
                                returnTexture.LoadImage(file.bytes);
                                file = null;
                            }
                            if (returnTexture != null)
                            {
                                if (currentItem.onGetTexture != null)
                                {
                                    currentItem.onGetTexture(returnTexture);
                                }
                                // Download-only or no-process items from Resources still get
                                // onGetTexture and onComplete, but not ProcessTexture.
                                if (!currentItem.isDownloadOnly && !currentItem.isDontProcess)
                                {
                                    ProcessTexture(returnTexture, currentItem);
                                }
                                if (currentItem.onComplete != null)
                                {
                                    currentItem.onComplete(currentItem.packDataBase);
                                }
                                currentItem = null;
                                CleanupTexturePreviewLoad();
                                return;
                            }


                            // From here the slot is busy, and later frames poll this request.
                            currentItem.wwwDownload = AssetBundleManager.GetAssetBundle(currentItem.url, true, shouldBypassDownloadManager);
                            return;
                        }
                    }
                    // Discard branch: the request is no longer wanted, so its tile's preview load
                    // record is unloaded and removed, and the item is dropped without callbacks.
                    if (currentItem != null && currentItem.packBase != null)
                    {
                        TexturePreviewLoad previewLoad = SceneMain.Instance.ThePacksBehaviour.FindTexturePreviewLoadItem(currentItem.packBase);
                        if (previewLoad != null)
                        {
                            SceneMain.Instance.ThePacksBehaviour.UnloadTexturePreviewLoad(previewLoad);
                            SceneMain.Instance.ThePacksBehaviour.ListLoadedTexturePreview.Remove(previewLoad);
                        }
                        previewLoad = null;
                    }
                    currentItem = null;
                }
            }
            else
            if (!AssetBundleManager.IsAlreadyLoaded(currentItem.url))
            {
                currentItem.wwwDownload = null;
                currentItem = null;
            }
            else
            if (!string.IsNullOrEmpty(currentItem.wwwDownload.error))
            {
                FailedItem(ref currentItem);
            }
            else
            if (currentItem.wwwDownload.isDone)
            {
                if (currentItem.onDownloadUpdate != null)
                {
                    currentItem.onDownloadUpdate(1f);
                }

                Texture2D returnTexture = null;
                // The cast throws if the handler is not a DownloadHandlerTexture; the catch below
                // then drops the item silently.
                DownloadHandlerTexture handler = (DownloadHandlerTexture)currentItem.wwwDownload.downloadHandler;
                returnTexture = handler.texture;
                if (!CheckTexture(returnTexture, ref currentItem))
                {
                    FailedItem(ref currentItem);
                }
                else
                {
                    // The raw downloaded bytes are cached, not re-encoded; write errors are
                    // ignored so the texture is still delivered.
                    string cachedPath = GetCachedPath(currentItem.url);
                    if (!IsCached(cachedPath))
                    {
                        try
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(cachedPath));
                            File.WriteAllBytes(cachedPath, handler.data);
                        }
                        catch (Exception e)
                        {
                            // ignore write errors
                        }
                    }

                    if (currentItem.onGetTexture != null)
                    {
                        currentItem.onGetTexture(returnTexture);
                    }
                    if (!currentItem.isDownloadOnly && !currentItem.isDontProcess)
                    {
                        ProcessTexture(returnTexture, currentItem);
                    }
                    returnTexture = null;

                    // The bundle is unloaded and the slot's request cleared before onComplete
                    // runs.
                    AssetBundleManager.UnloadAssetBundle(currentItem.url);
                    currentItem.wwwDownload = null;
                    if (currentItem.onComplete != null)
                    {
                        currentItem.onComplete(currentItem.packDataBase);
                    }
                    currentItem = null;
                    CleanupTexturePreviewLoad();

                    // Example: with a backlog of 20 or more, the hundredth such completion
                    // triggers an unload and GC; low-memory devices clean after every completion.
                    if (listDownloads.Count >= 20)
                    {
                        cleanMemoryCounter++;
                    }

                    if (Globals.IsLowMemoryDevice() || cleanMemoryCounter >= CLEAN_MEMORY)
                    {
                        Resources.UnloadUnusedAssets();
                        GC.Collect();
                        cleanMemoryCounter = 0;
                    }
                }
            }
            else
            {
                // Progress is forwarded only when it has changed since the last report.
                if (currentItem.onDownloadUpdate != null)
                {
                    if (currentItem.wwwDownload.downloadProgress != currentItem.previousProgress)
                    {
                        currentItem.previousProgress = currentItem.wwwDownload.downloadProgress;
                        currentItem.onDownloadUpdate(currentItem.previousProgress);
                    }
                }
            }

        }
        catch (Exception e)
        {
            if (currentItem != null)
            {
                currentItem.wwwDownload = null;
                currentItem = null;
            }
        }
    }

    /// <summary>
    /// Retry path: the request is unloaded and retryCount raised. On attempts 4 and 5 the URL's
    /// base is swapped for a fixed fallback base and the item is appended to the queue. Past 5,
    /// onFailed runs and the item is dropped.
    /// </summary>
    private void FailedItem(ref PackDownloadManagerItem currentItem)
    {
        AssetBundleManager.UnloadAssetBundle(currentItem.url);
        currentItem.wwwDownload = null;
        currentItem.retryCount++;
        if (currentItem.retryCount > MAX_RETRIES)
        {
            if (currentItem.onFailed != null)
            {
                currentItem.onFailed();
            }
            currentItem = null;
        }
        else
        {
            if (currentItem.retryCount == 4 || currentItem.retryCount == 5)
            {
                currentItem.url = currentItem.url.Replace(OnlineOptions.assetbundleurl, "https://cdn.example/assets/puzzles/");
            }
            listDownloads.Add(currentItem);
            if (currentItem.wwwDownload != null)
            {
                currentItem.wwwDownload.Dispose();
            }
            currentItem.wwwDownload = null;
            currentItem = null;
        }
        if (Globals.IsLowMemoryDevice())
        {
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }
    }

    /// <summary>
    /// Accepts any non-null texture for no-process items. Otherwise both sides must be at least 100
    /// pixels, and main textures must also pass CheckMainTextureSize. Example: a 256x128 preview
    /// passes, while an 800x600 main texture fails.
    /// </summary>
    private bool CheckTexture(Texture2D t, ref PackDownloadManagerItem currentItem)
    {
        if (t == null)
        {
            return false;
        }
        if (currentItem == null)
        {
            return false;
        }
        if (currentItem.isDontProcess)
        {
            return true;
        }
        if (t.width < CLEAN_MEMORY || t.height < CLEAN_MEMORY)
        {
            return false;
        }
        if (!currentItem.isFeatured && !currentItem.isPreview)
        {
            if (!CheckMainTextureSize(t))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Only 600x600 and 1200x1200 pass; 600x1200 fails both checks.
    /// </summary>
    public static bool CheckMainTextureSize(Texture2D t)
    {
        if (t == null)
        {
            return false;
        }

        if (t.width != 600 || t.height != 600)
        {
            if (t.width != 1200 || t.height != 1200)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Featured and preview textures go to the tile and refresh it; otherwise the texture becomes
    /// the pack data's TextureMain. Each texture is renamed to the pack ID. Nothing happens when
    /// the texture or the pack data is null.
    /// </summary>
    private void ProcessTexture(Texture2D t, PackDownloadManagerItem currentItem)
    {
        if (t != null && currentItem.packDataBase != null)
        {
            if (currentItem.isFeatured)
            {
                currentItem.packBase.TextureFeatured = t;
                currentItem.packBase.TextureFeatured.name = currentItem.packDataBase.ID;
                currentItem.packBase.SetTexturePreview(true);
                return;
            }
            if (currentItem.isPreview)
            {
                currentItem.packBase.TexturePreview = t;
                currentItem.packBase.TexturePreview.name = currentItem.packDataBase.ID;
                currentItem.packBase.SetTexturePreview(false);
                return;
            }
            if (previousItem != null && previousItem.packDataBase != null)
            {
                previousItem.packDataBase.TextureMain = null;
            }
            previousItem = currentItem;
            currentItem.packDataBase.TextureMain = t;
            currentItem.packDataBase.TextureMain.name = currentItem.packDataBase.ID;
        }
    }

    /// <summary>
    /// Runs only when the queue is empty and all slots are free. Callers null their ref slot first,
    /// which lets this check pass.
    /// </summary>
    private void CleanupTexturePreviewLoad()
    {
        if (listDownloads.Count == 0 && thread1 == null && thread2 == null && thread3 == null)
        {
            for (int i = 0; i < SceneMain.Instance.ThePacksBehaviour.ListLoadedTexturePreview.Count; i++)
            {
                TexturePreviewLoad previewLoad = SceneMain.Instance.ThePacksBehaviour.ListLoadedTexturePreview[i];
                if (previewLoad != null)
                {
                    if (previewLoad.packBase.TexturePreview == null && previewLoad.packBase.TextureFeatured == null)
                    {
                        SceneMain.Instance.ThePacksBehaviour.UnloadTexturePreviewLoad(previewLoad);
                        SceneMain.Instance.ThePacksBehaviour.ListLoadedTexturePreview.Remove(previewLoad);
                        // Steps back after a removal so the next record, now at this index, is not
                        // skipped.
                        i--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Strips both base URLs and turns image extensions into .bin. Example: base plus pack1/img.jpg
    /// maps to persistentDataPath/pack1/img.bin.
    /// </summary>
    public static string GetCachedPath(string URL)
    {
        return Application.persistentDataPath + "/" + URL.Replace(Globals.GetAssetBundleUrlConst(), "").Replace("https://cdn.example/assets/puzzles/", "").Replace(".jpg", ".bin").Replace(".jpeg", ".bin").Replace(".png", ".bin");
    }

    /// <summary>
    /// Returns false for a null or empty path, and when the file check throws.
    /// </summary>
    public static bool IsCached(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }

        try
        {
            return File.Exists(path);
        }
        catch (Exception e)
        {
            // ignore cache checks
        }
        return false;
    }

    public static void DeleteCachedFile(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (Exception e)
        {
            // ignore delete errors
        }
    }

    /// <summary>
    /// Deletes recursively; missing folders and errors are ignored.
    /// </summary>
    public static void DeleteCachedFolder(string path)
    {
        try
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
        catch (Exception e)
        {
            // ignore delete errors
        }
    }

    public static void CreateCustomFolder()
    {
        try
        {
            if (!Directory.Exists(NorvitiaImagePicker.GetCustomFolder()))
            {
                Directory.CreateDirectory(NorvitiaImagePicker.GetCustomFolder());
            }
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Matches GetCachedPath, but lower-cases the URL and removes the extension entirely.
    /// </summary>
    private string GetResourcePath(string URL)
    {
        return URL.ToLower().Replace(Globals.GetAssetBundleUrlConst(), "").Replace("https://cdn.example/assets/puzzles/", "").Replace(".jpg", "").Replace(".jpeg", "").Replace(".png", "");
    }

    /// <summary>
    /// Checks the three slots first, then the queue, by exact, case-sensitive URL match.
    /// </summary>
    private PackDownloadManagerItem FindPackDownloadManagerItem(string URL)
    {
        if (thread1 != null)
        {
            if (thread1.url == URL)
            {
                return thread1;
            }
        }
        if (thread2 != null)
        {
            if (thread2.url == URL)
            {
                return thread2;
            }
        }
        if (thread3 != null)
        {
            if (thread3.url == URL)
            {
                return thread3;
            }
        }
        for (int i = 0; i < listDownloads.Count; i++)
        {
            PackDownloadManagerItem item = listDownloads[i];
            if (item != null)
            {
                if (item.url == URL)
                {
                    return item;
                }
            }
        }
        return null;
    }
}
