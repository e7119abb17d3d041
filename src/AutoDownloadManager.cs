using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Downloads every puzzle picture of the packs it is given into the cache, one picture at a time
/// and one pack after another, so that they play without the internet. Pictures already cached
/// are skipped; a main picture of the wrong size is not kept.
/// </summary>
public class AutoDownloadManager : MonoBehaviour
{
    private Queue<IEnumerator> jobs = new Queue<IEnumerator>();
    private bool isRunning = false;

    public void DownloadAllItems(PackDataGroup group, bool includePreviews, Action onCompleted)
    {
        jobs.Enqueue(ThreadDownloadGroup(group, includePreviews, onCompleted));
        if (!isRunning)
        {
            isRunning = true;
            StartCoroutine(ThreadRunJobs());
        }
    }

    private IEnumerator ThreadRunJobs()
    {
        while (jobs.Count > 0)
        {
            yield return jobs.Dequeue();
        }
        isRunning = false;
    }

    private IEnumerator ThreadDownloadGroup(PackDataGroup group, bool includePreviews, Action onCompleted)
    {
        foreach (PackDataBase item in group.ListChildren.ToArray())
        {
            yield return ThreadDownloadItem(item.GetDownloadUrl(false, false), true);
            if (includePreviews)
            {
                yield return ThreadDownloadItem(item.GetDownloadUrl(true, false), false);
            }
        }
        if (onCompleted != null)
        {
            onCompleted();
        }
    }

    private IEnumerator ThreadDownloadItem(string url, bool isMain)
    {
        string cachedPath = PackDownloadManager.GetCachedPath(url);
        if (string.IsNullOrEmpty(url) || PackDownloadManager.IsCached(cachedPath) || Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield break;
        }
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(Globals.GetHttpsUrl(url)))
        {
            yield return www.SendWebRequest();
            Texture2D t = string.IsNullOrEmpty(www.error) ? DownloadHandlerTexture.GetContent(www) : null;
            if (t != null && (!isMain || PackDownloadManager.CheckMainTextureSize(t)))
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(cachedPath));
                    File.WriteAllBytes(cachedPath, www.downloadHandler.data);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
