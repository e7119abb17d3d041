using UnityEngine;

/// <summary>
/// The game's own banner ad, from the feed's banner section: "key=value" entries, one a line or
/// ended by ';', of which url is the page the ad opens. Builds without ads (Globals.HasNoAds,
/// the PC among them) show none.
/// </summary>
public class NorvitiaAdBanner : MonoBehaviour
{
	public string Url = "";

	public void ProcessTextFile(string text)
	{
		if (Globals.HasNoAds())
		{
			return;
		}
		Url = GetValue(text, "url");
		SceneMain.Instance.TransformPanelNorvitiaAdBanner.gameObject.SetActive(!string.IsNullOrEmpty(Url));
	}

	public void ButtonClickedAd()
	{
		if (!string.IsNullOrEmpty(Url))
		{
			Application.OpenURL(Url);
		}
	}

	/// <summary>
	/// The value of key in a feed ad section, or "".
	/// </summary>
	public static string GetValue(string text, string key)
	{
		foreach (string line in text.Replace("\r", "").Split('\n', ';'))
		{
			int equals = line.IndexOf('=');
			if ((equals > 0) && (line.Substring(0, equals).Trim().ToLower() == key))
			{
				return line.Substring(equals + 1).Trim();
			}
		}
		return "";
	}
}
