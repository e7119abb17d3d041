using UnityEngine;

/// <summary>
/// One background in the options' list. A bundled one ships with the game; a downloadable one is
/// fetched from the asset host as backgrounds/NAME.jpg and cached where PackDownloadManager caches
/// downloads (persistentDataPath/backgrounds/NAME.bin). A tap selects it.
/// </summary>
public class BackgroundItem : MonoBehaviour
{
	public string Background = "";
	public bool IsDownloadable = false;
	public tk2dBaseSprite SpriteSelected;
	public tk2dUIItem uiItem;

	private void Start()
	{
		Init();
	}

	private void OnEnable()
	{
		uiItem.OnClickUIItem += OnClick;
	}

	private void OnDisable()
	{
		uiItem.OnClickUIItem -= OnClick;
	}

	/// <summary>
	/// Marks the item selected when it is the options' background.
	/// </summary>
	public void Init()
	{
		SpriteSelected.gameObject.SetActive(Globals.options.Background.ToLower() == Background.ToLower());
	}

	public string GetDownloadUrl()
	{
		return Globals.GetAssetBundleUrlConst() + "backgrounds/" + Background + ".jpg";
	}

	public bool IsFileCached()
	{
		return PackDownloadManager.IsCached(PackDownloadManager.GetCachedPath(GetDownloadUrl()));
	}

	private void OnClick(tk2dUIItem theUIItem)
	{
		// A tap ending a swipe of another list does not select.
		if (tk2dUIScrollableArea.ActiveSwipeList == null
			|| tk2dUIScrollableArea.ActiveSwipeList == SceneMain.Instance.TheOptionsBehaviour.ScrollableAreaBackground)
		{
			SceneMain.Instance.TheOptionsBehaviour.SelectedBackground(this);
		}
	}
}
