using UnityEngine;

/// <summary>
/// Downloads every puzzle of a pack in the background. Declared for the build; the options issue
/// fills it.
/// </summary>
public class AutoDownloadManager : MonoBehaviour
{
    public void DownloadAllItems(PackDataGroup group, bool flag, System.Action onCompleted)
    {
        throw new System.NotImplementedException();
    }
}
