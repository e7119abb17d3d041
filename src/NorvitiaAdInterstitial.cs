using UnityEngine;

/// <summary>
/// The game's own full-screen ad, set up from the feed. Declared for the build; the ads issue
/// fills it.
/// </summary>
public class NorvitiaAdInterstitial : MonoBehaviour
{
    public void ProcessTextFile(string text)
    {
        throw new System.NotImplementedException();
    }
}
