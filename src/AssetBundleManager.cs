using System.Collections.Generic;
using UnityEngine.Networking;

/// <summary>
/// Starts and keeps the web request for a picture, by URL, until it is unloaded. A URL asked for
/// again while its request is kept gets the same request.
/// </summary>
public class AssetBundleManager
{
    private static Dictionary<string, UnityWebRequest> requests = new Dictionary<string, UnityWebRequest>();

    /// <summary>
    /// readable keeps the decoded pixels on the CPU side (the size checks read them); bypass asks
    /// for no shared cache, and none is kept here.
    /// </summary>
    public static UnityWebRequest GetAssetBundle(string url, bool readable, bool bypass)
    {
        UnityWebRequest request;
        if (!requests.TryGetValue(url, out request))
        {
            request = UnityWebRequestTexture.GetTexture(Globals.GetHttpsUrl(url), !readable);
            request.SendWebRequest();
            requests[url] = request;
        }
        return request;
    }

    public static bool IsAlreadyLoaded(string url)
    {
        return requests.ContainsKey(url);
    }

    /// <summary>
    /// Aborts the request if it still runs and forgets it.
    /// </summary>
    public static void UnloadAssetBundle(string url)
    {
        UnityWebRequest request;
        if (requests.TryGetValue(url, out request))
        {
            request.Dispose();
            requests.Remove(url);
        }
    }
}
