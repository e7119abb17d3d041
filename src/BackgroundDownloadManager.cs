using UnityEngine;

/// <summary>
/// Downloads a background picture. Declared for the build; the options issue fills it.
/// </summary>
public class BackgroundDownloadManager : MonoBehaviour
{
    public void DownloadBackground(BackgroundItem background)
    {
        throw new System.NotImplementedException();
    }
}
