using System;
using UnityEngine;

/// <summary>
/// Downloads every puzzle picture of a pack into the cache, so that they play without the
/// internet. Each picture goes through PackDownloadManager as a download-only request, which skips
/// cached pictures, checks the size of a main picture and retries; onCompleted runs when every
/// picture of the pack is done or has failed.
/// </summary>
public class AutoDownloadManager : MonoBehaviour
{
    public void DownloadAllItems(PackDataGroup group, bool includePreviews, Action onCompleted)
    {
        int left = 1;
        Action done = () =>
        {
            left--;
            if (left == 0 && onCompleted != null)
            {
                onCompleted();
            }
        };
        foreach (PackDataBase item in group.ListChildren)
        {
            for (int i = 0; i < (includePreviews ? 2 : 1); i++)
            {
                bool isPreview = (i == 1);
                left++;
                Globals.packDownloadManager.DownloadItem(item.GetDownloadUrl(isPreview, false), item, null, isPreview, false, false, true, false, pdb => done(), done, null, null, false);
            }
        }
        done();
    }
}
