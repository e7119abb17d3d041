using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Loads the background the options chose: a bundled one from Resources, a downloadable one from
/// its cache file or else from its URL on the asset host (then cached where IsFileCached looks),
/// and hands the picture to the options.
/// </summary>
public class BackgroundDownloadManager : MonoBehaviour
{
    public void DownloadBackground(BackgroundItem background)
    {
        if (!background.IsDownloadable)
        {
            SceneMain.Instance.TheOptionsBehaviour.SelectLoadedBackground(Resources.Load<Texture2D>(background.Background));
            return;
        }
        StartCoroutine(ThreadDownload(background.GetDownloadUrl()));
    }

    private IEnumerator ThreadDownload(string url)
    {
        string cachedPath = PackDownloadManager.GetCachedPath(url);
        bool isCached = PackDownloadManager.IsCached(cachedPath);
        byte[] data = null;
        if (isCached)
        {
            data = File.ReadAllBytes(cachedPath);
        }
        else
        {
            using (UnityWebRequest www = UnityWebRequest.Get(Globals.GetHttpsUrl(url)))
            {
                yield return www.SendWebRequest();
                if (string.IsNullOrEmpty(www.error))
                {
                    data = www.downloadHandler.data;
                }
            }
        }
        Texture2D t = new Texture2D(1, 1);
        if (data == null || !t.LoadImage(data))
        {
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("background no internet", ""), Globals.textManager.GetText("OK", ""));
            yield break;
        }
        if (!isCached)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(cachedPath));
                File.WriteAllBytes(cachedPath, data);
            }
            catch (Exception)
            {
            }
        }
        SceneMain.Instance.TheOptionsBehaviour.SelectLoadedBackground(t);
    }
}
