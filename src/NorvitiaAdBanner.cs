using UnityEngine;

/// <summary>
/// The game's own banner ad, set up from the feed. Declared for the build; the ads issue fills it.
/// </summary>
public class NorvitiaAdBanner : MonoBehaviour
{
    public void ProcessTextFile(string text)
    {
        throw new System.NotImplementedException();
    }

    public void ButtonClickedAd()
    {
        throw new System.NotImplementedException();
    }
}
