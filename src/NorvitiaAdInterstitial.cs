using UnityEngine;

/// <summary>
/// The game's own full-screen ad, from the feed's interstitial section (read as the banner's,
/// NorvitiaAdBanner.GetValue): shown once when the feed brings it, closed by its button. Builds
/// without ads (Globals.HasNoAds, the PC among them) show none.
/// </summary>
public class NorvitiaAdInterstitial : MonoBehaviour
{
	public string Url = "";

	public void ProcessTextFile(string text)
	{
		if (Globals.HasNoAds())
		{
			return;
		}
		Url = NorvitiaAdBanner.GetValue(text, "url");
		SceneMain.Instance.TransformPanelNorvitiaAdInterstitial.gameObject.SetActive(!string.IsNullOrEmpty(Url));
	}

	public void ButtonClickedAd()
	{
		ButtonClose();
		Application.OpenURL(Url);
	}

	public void ButtonClose()
	{
		SceneMain.Instance.TransformPanelNorvitiaAdInterstitial.gameObject.SetActive(false);
	}
}
