/*
 * Shared fields for pack groups and items, linking each to its parent and display objects. Each
 * subclass builds its own download URL.
 */
using UnityEngine;

public abstract class PackDataBase{
	public string ID = "";
	public string ParentFolder = "";
	public string FeatureHeader = "";

	public UnityEngine.Texture2D TextureMain = null;

	public PackBase ThePackBase = null;
	public PackBase ThePackBaseFeatured = null;
	public PackDataBase Parent = null;

	public abstract string GetDownloadUrl(bool isPreview, bool isFeatured);
}
