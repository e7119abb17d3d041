using UnityEngine;

/// <summary>
/// Loads the background the options chose: a bundled one from Resources, a downloadable one
/// through PackDownloadManager (its cache file, else the asset host, then cached where
/// IsFileCached looks), and hands the picture to the options.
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
        Globals.packDownloadManager.DownloadItem(background.GetDownloadUrl(), null, null, false, false, false, false, true, null, OnFailed, null, SceneMain.Instance.TheOptionsBehaviour.SelectLoadedBackground, false);
    }

    private void OnFailed()
    {
        SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("background no internet", ""), Globals.textManager.GetText("OK", ""));
    }
}
