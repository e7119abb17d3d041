using UnityEngine.Networking;

/// <summary>
/// Starts and tracks the web requests for puzzle pictures, by URL. Declared for the build; the
/// packs issue fills it.
/// </summary>
public class AssetBundleManager
{
    public static UnityWebRequest GetAssetBundle(string url, bool flag, bool bypass)
    {
        throw new System.NotImplementedException();
    }

    public static bool IsAlreadyLoaded(string url)
    {
        throw new System.NotImplementedException();
    }

    public static void UnloadAssetBundle(string url)
    {
        throw new System.NotImplementedException();
    }
}
