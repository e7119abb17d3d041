/*
 * Represents one puzzle in a pack, holding its Completed flag and three star flags. It saves them
 * under "s.p.<ID>" as a three-digit decimal number, one digit per star. It builds its image URL
 * from the parent folder and can delete its cached image variants.
 */
using UnityEngine;
using System;

public class PackDataItem : PackDataBase{
	private string SAVE_ID = "";
	public bool DownloadedTexture = false;
	
	public bool Completed = false;
	public bool[] CompletedStars = new bool[3];
	
	public PackDataItem(string theID){
		ID = theID;
		UpdateSaveID();
	}
	
	/// <summary>
	/// The key is computed in the constructor, so call this again after changing ID.
	/// </summary>
	public void UpdateSaveID(){
		SAVE_ID = "s.p." + ID.Replace("/", "-");
	}
	
	public override string GetDownloadUrl(bool isPreview, bool isFeatured){
		// "custom" returns a fixed relative path, checked before the Parent test.
		if (ID == "custom"){
			return "puzzles/custom.bin";
		}
		if (Parent == null){
			return "";
		}
		return Globals.GetAssetBundleUrlConst() + "puzzles/" + ParentFolder + "/" + ID + (isPreview ? "-preview" : "") + (Globals.Is2x ? "-2x" : "") + ".jpg";
	}
	
	public void Load(NorvitiaSave.SaveType saveType){
		// The default -1 means nothing was stored, and SetSaveInt then clears all stars and
		// Completed.
		int completedInt = NorvitiaSave.GetInt(SAVE_ID, -1, saveType, NorvitiaSave.OverwriteWith.Highest);
		
		SetSaveInt(completedInt);
	}
	
	public void Save(){
		// Only completed items are written, so an item that is not completed leaves any existing
		// saved value in place. ClearSave removes the key.
		if (Completed){
			NorvitiaSave.SetInt(SAVE_ID, GetSaveInt());
		}
	}
	
	/// <summary>
	/// Star 1 is the hundreds digit, star 2 the tens and star 3 the ones, so stars 1 and 3 give
	/// 101.
	/// </summary>
	public int GetSaveInt(){
		return (CompletedStars[2] ? 1 : 0)
			 + (CompletedStars[1] ? 1 : 0) * 10
			 + (CompletedStars[0] ? 1 : 0) * 100;
	}
	
	public void SetSaveInt(int theValue){
		if (theValue == -1){
			CompletedStars[2] = false;
			CompletedStars[1] = false;
			CompletedStars[0] = false;
			Completed = false;
			return;
		}
		
		// Padding on the left restores the three digits, for example 11 (stars 2 and 3) becomes
		// "011". Parse failures leave the previous state.
		string theValueAdjusted = theValue.ToString().PadLeft(3, '0');
		try{
			CompletedStars[2] = int.Parse(theValueAdjusted[2].ToString()) == 1;
			CompletedStars[1] = int.Parse(theValueAdjusted[1].ToString()) == 1;
			CompletedStars[0] = int.Parse(theValueAdjusted[0].ToString()) == 1;
			Completed = true;
		}catch (Exception){
		}
	}
	
	public void Clear(){
		DownloadedTexture = false;

		ClearPuzzle();
	}
	
	public void ClearPuzzle(){
		SetSaveInt(-1);
	}
	
	public void ClearSave(){
		NorvitiaSave.DeleteKey(SAVE_ID);
	}
	
	/// <summary>
	/// Deletes four cached variants: the full image, the preview, and the 2x version of each.
	/// </summary>
	public void DeletePuzzle(){
		if (Parent == null){
			return;
		}
		PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/{0}/{1}.jpg", ParentFolder, ID)));
		PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/{0}/{1}-preview.jpg", ParentFolder, ID)));
		PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/{0}/{1}-2x.jpg", ParentFolder, ID)));
		PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/{0}/{1}-preview-2x.jpg", ParentFolder, ID)));
	}
}
