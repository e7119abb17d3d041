/*
 * Describes a pack of puzzles and its purchase state. The constructor builds the children,
 * including numbered items such as "ID-001". It also records code and numeric IDs in shared
 * pipe-delimited strings on PacksBehaviour and logs any duplicates. Load and Save keep the group
 * flags as a semicolon string under "s.g.<ID>". Each star's completion is kept in one of three
 * BitStores under ".s1" to ".s3", where bit n belongs to the nth child. The progress percentage is
 * counted from the children's stars.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PackDataGroup : PackDataBase{
	public enum GROUP_TYPE{
		NORMAL,
		SHOP,
		DAILY,
		PROGRESS,
		CUSTOM_PHOTO,
		MANAGE,
		CUSTOM_PHOTO_ADD
	}
	
	public const string GROUP_SALES = "sales";
	public const string GROUP_NEWEST = "newest";
	public const string GROUP_FREE = "free";
	public const string GROUP_ANIMALS = "animals";
	public const string GROUP_ART = "art";
	public const string GROUP_CELEBRATIONS = "celebrations";
	public const string GROUP_CITYSCAPES = "cityscapes";
	public const string GROUP_COLORFUL = "colorful";
	public const string GROUP_CUISINE = "cuisine";
	public const string GROUP_EPICNATURE = "epicnature";
	public const string GROUP_FLOWERS = "flowers";
	public const string GROUP_GEOGRAPHY = "geography";
	public const string GROUP_HOBBIES = "hobbies";
	public const string GROUP_KIDS = "kids";
	public const string GROUP_NATURE = "nature";
	public const string GROUP_POPULAR = "popular";
	public const string GROUP_SEASCAPES = "seascapes";
	public const string GROUP_SEASONS = "seasons";
	public const string GROUP_TRAVEL = "travel";
	public const string GROUP_VARIOUS = "various";
	public const string GROUP_UNKNOWN = "unknown";

	public const string MARK_FREE = "free";
	public const string MARK_NEW = "new";
	public const string MARK_SALE = "sale";
	public const string MARK_POPULAR = "popular";
	public const string MARK_HIDDEN = "hidden";
	public GROUP_TYPE GroupType = GROUP_TYPE.NORMAL;

	public string Price = "";
	public string PriceSale = "";
	public decimal PriceDecimal = -1;
	public decimal PriceSaleDecimal = -1;

	public bool IsFeatured = false;

	/// <summary>
	/// There is one store per star, and the bit index is the child's position in ListChildren. The
	/// stores stay null unless the constructor got addNumItems &gt; 0, and LoadPuzzles and
	/// SavePuzzles dereference them, so they must be set before those run.
	/// </summary>
	public BitStore PuzzlesStar1 = null;
	public BitStore PuzzlesStar2 = null;
	public BitStore PuzzlesStar3 = null;
	public bool IsBought = false;
	public bool IsNew = false;
	public bool IsRevoked = false;
	public List<PackDataBase> ListChildren = new List<PackDataBase>();

	public string MarkGroup = "";
	public string PackGroup = "";
	public string CodeID = "";
	public int NumID = -1;
	public string SalePercentage = "";
	public bool ShowPrice = true;
	public int PurchasedOnPlatform = -1;
	public bool IsShown = true;

	public PackDataGroup(){

	}

	public PackDataGroup(string theID, string theCodeID, int theNumID, string thePrice, int addNumItems, bool setIsNew,
						 string thePackGroup, params PackDataBase[] theListChildren){
		ID = theID;
		CodeID = theCodeID;
		NumID = theNumID;
		Price = thePrice;
		IsNew = setIsNew;
		PackGroup = thePackGroup;
		
		PuzzlesStar1 = null;
		PuzzlesStar2 = null;
		PuzzlesStar3 = null;

		// Generated IDs pad the number to three digits: group "animals" with aLoop 0 gives
		// "animals-001". Item 1000 gives "animals-1000".
		if (addNumItems > 0){
			for (int aLoop = 0; aLoop < addNumItems; aLoop++){
				PackDataItem aPackDataItem = new PackDataItem(string.Format("{0}-{1:000}", theID, aLoop + 1));
				aPackDataItem.Parent = this;
				aPackDataItem.ParentFolder = ID;
				
				ListChildren.Add(aPackDataItem);
			}
			
			// The stores are sized for the generated items only. Children from theListChildren
			// come after them in the list, and SetBit grows the stores when those indices are
			// saved.
			PuzzlesStar1 = new BitStore(addNumItems);
			PuzzlesStar2 = new BitStore(addNumItems);
			PuzzlesStar3 = new BitStore(addNumItems);
		}
		// Each passed child is re-parented to this group and takes the group ID as its folder.
		if (theListChildren != null && theListChildren.Length > 0){
			for (int aLoop = 0; aLoop < theListChildren.Length; aLoop++){
				theListChildren[aLoop].Parent = this;
				theListChildren[aLoop].ParentFolder = ID;
				
				ListChildren.Add(theListChildren[aLoop]);
			}
		}

		if (!string.IsNullOrEmpty(theCodeID)){
			// A code ID that contains a digit is logged unless it is one of the listed exempt
			// codes. The same exemptions skip the duplicate-logging checks below.
			if (theCodeID.IndexOfAny(new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'}) != -1 &&
			    theCodeID != "10" && theCodeID != "20" && theCodeID != "21" && theCodeID != "50" && theCodeID != "30"
			    && theCodeID != "40" && theCodeID != "60" 
			    && theCodeID != "11"){
				Globals.Log("ERROR: ID can't contain number: " + theCodeID + " (" + theID + ")");
			}
			
			// Appending "|" to the whole list and searching for "|code|" matches whole entries
			// only. For example, "|ab|cd" + "|" contains "|cd|" but not "|c|".
			if ((PacksBehaviour.CODE_IDS + "|").Contains("|" + theCodeID + "|")){
				if (theCodeID != "10" && theCodeID != "20" && theCodeID != "21" && theCodeID != "50" && theCodeID != "30"
				    && theCodeID != "40" && theCodeID != "60"
				    && theCodeID != "11"){ // only error with real products
					Globals.Log("ERROR: Duplicate Code ID: " + theCodeID + " (" + theID + ")");
				}
			}else{
				PacksBehaviour.CODE_IDS = PacksBehaviour.CODE_IDS + "|" + theCodeID;
			}
		}
		
		if (theNumID != -1){
			// Each entry is followed by a pipe. For example, the seed "|" becomes "|5|", then
			// "|5|12|", so searching for "|12|" matches whole numbers only.
			if (string.IsNullOrEmpty(PacksBehaviour.NUM_IDS)){
				PacksBehaviour.NUM_IDS = "|";
			}
			
			if (PacksBehaviour.NUM_IDS.Contains("|" + theNumID.ToString() + "|")){
				if (theCodeID != "10" && theCodeID != "20" && theCodeID != "21" && theCodeID != "50" && theCodeID != "30"
				    && theCodeID != "40" && theCodeID != "60"
				    && theCodeID != "11"){ // only error with real products
					Globals.Log("ERROR: Duplicate Num ID: " + theNumID.ToString() + " (" + theID + ")");
				}
			}else{
				PacksBehaviour.NUM_IDS = PacksBehaviour.NUM_IDS + theNumID.ToString() + "|";
			}
		}
	}

	/// <summary>
	/// Only isFeatured matters here, choosing between the "featured" and "preview" image. For
	/// example, it gives base + "puzzles/animals/preview-2x.jpg" on 2x displays.
	/// </summary>
	public override string GetDownloadUrl(bool isPreview, bool isFeatured){
		string suffix = isFeatured ? "featured" : "preview";
		return Globals.GetAssetBundleUrlConst() + "puzzles/" + ID + "/" + suffix + (Globals.Is2x ? "-2x" : "") + ".jpg";
	}

	public void Load(NorvitiaSave.SaveType saveType){
		// Slashes in the ID become dashes in the save key, so "a/b" is stored under "s.g.a-b".
		var ID_SAVE = ID.Replace("/", "-");
		string groupString = NorvitiaSave.GetString("s.g." + ID_SAVE, "", saveType, ForceCloudLoad);

		bool localIsRevoked = false;
		int localPurchasedOnPlatform = -1;
		// For non-local loads, the requested save is applied first and its bought, revoked and
		// platform values are kept. The local string then overwrites everything. Afterwards
		// IsBought stays true if either source had it, revoked and platform come from the first
		// source, and IsNew and IsShown come from the local string.
		if (saveType != NorvitiaSave.SaveType.Local){
			SetSaveString(groupString);
			bool localIsBought = IsBought;
			localIsRevoked = IsRevoked;
			localPurchasedOnPlatform = PurchasedOnPlatform;
			string localGroup = NorvitiaSave.GetString("s.g." + ID_SAVE, "", NorvitiaSave.SaveType.Local, null);
			SetSaveString(localGroup);
			
			if (localIsBought){
				IsBought = true;
			}
			IsRevoked = localIsRevoked;
			PurchasedOnPlatform = localPurchasedOnPlatform;
		}else{
			SetSaveString(groupString);
		}

		LoadPuzzles(saveType);
	}
	
	public void LoadPuzzles(NorvitiaSave.SaveType saveType){
		var ID_SAVE = ID.Replace("/", "-");
		// Local loads pass no callback. Other loads pass ForceCloudLoad, which always returns its
		// second argument.
		System.Func<string, string, string> funcForceCloudLoad = null;
		if (saveType != NorvitiaSave.SaveType.Local){
			funcForceCloudLoad = ForceCloudLoad;
		}
		
		PuzzlesStar1.LoadSaveString(NorvitiaSave.GetString("s.g." + ID_SAVE + ".s1", "", saveType, funcForceCloudLoad));
		PuzzlesStar2.LoadSaveString(NorvitiaSave.GetString("s.g." + ID_SAVE + ".s2", "", saveType, funcForceCloudLoad));
		PuzzlesStar3.LoadSaveString(NorvitiaSave.GetString("s.g." + ID_SAVE + ".s3", "", saveType, funcForceCloudLoad));

		if (ListChildren == null){
			return;
		}

		// Stars are only switched on here, never cleared, so stars already set on an item stay.
		// Any one star marks the item Completed.
		for (int loop = 0; loop < ListChildren.Count; loop++){
			if (ListChildren[loop] != null){
				PackDataItem packItem = ListChildren[loop] as PackDataItem;
				if (packItem != null){
					if (PuzzlesStar1.GetBit(loop)){packItem.CompletedStars[0] = true;}
					if (PuzzlesStar2.GetBit(loop)){packItem.CompletedStars[1] = true;}
					if (PuzzlesStar3.GetBit(loop)){packItem.CompletedStars[2] = true;}
					if (packItem.CompletedStars[0] || packItem.CompletedStars[1] || packItem.CompletedStars[2]){
						packItem.Completed = true;
					}
				}
			}
		}
	}

	public void Save(){
		var ID_SAVE = ID.Replace("/", "-");
		NorvitiaSave.SetString("s.g." + ID_SAVE, GetSaveString());
		SavePuzzles();
	}
	
	public void SavePuzzles(){
		var ID_SAVE = ID.Replace("/", "-");
		if (ListChildren == null){
			return;
		}
		
		// Each item's stars are copied into the bits at its list position before the stores are
		// written. Bits at positions of non-item children are left as they were.
		for (int loop = 0; loop < ListChildren.Count; loop++){
			if (ListChildren[loop] != null){
				PackDataItem packItem = ListChildren[loop] as PackDataItem;
				if (packItem != null){
					PuzzlesStar1.SetBit(loop, packItem.CompletedStars[0]);
					PuzzlesStar2.SetBit(loop, packItem.CompletedStars[1]);
					PuzzlesStar3.SetBit(loop, packItem.CompletedStars[2]);
				}
			}
		}
		
		NorvitiaSave.SetString("s.g." + ID_SAVE + ".s1", PuzzlesStar1.GetSaveString());
		NorvitiaSave.SetString("s.g." + ID_SAVE + ".s2", PuzzlesStar2.GetSaveString());
		NorvitiaSave.SetString("s.g." + ID_SAVE + ".s3", PuzzlesStar3.GetSaveString());
	}
	
	public string ForceCloudLoad(string localString, string cloudString){
		return cloudString;
	}

	/// <summary>
	/// Example: bought, not new, shown, platform 2, not revoked gives "1;0;1;2;0".
	/// </summary>
	public string GetSaveString(){
		return string.Format("{0}" + ";" +
		                     "{1}" + ";" +
		                     "{2}" + ";" +
		                     "{3}" + ";" +
		                     "{4}",
		                    IsBought ? 1 : 0, //{0}
		                    IsNew ? 1 : 0, //{1}
		                    IsShown ? 1 : 0, //{2}
		                    PurchasedOnPlatform, //{3}
		                    IsRevoked ? 1 : 0 //{4}
		                     );
	}

	/// <summary>
	/// An empty value resets only IsBought. Missing trailing fields keep their current values, so
	/// "1;1" sets just IsBought and IsNew. IsShown passes 1 to TryParseInt where the other flags
	/// pass 0.
	/// </summary>
	public void SetSaveString(string theValue){
		if (string.IsNullOrEmpty(theValue)){
			IsBought = false;
			return;
		}

		string[] str = theValue.Split(new string[]{";"}, StringSplitOptions.None);
		if (str.GetUpperBound(0) >= 0){
			IsBought = Globals.TryParseInt(str[0], 0) == 1;
		}
		if (str.GetUpperBound(0) >= 1){
			IsNew = Globals.TryParseInt(str[1], 0) == 1;
		}
		if (str.GetUpperBound(0) >= 2){
			IsShown = Globals.TryParseInt(str[2], 1) == 1;
		}
		if (str.GetUpperBound(0) >= 3){
			PurchasedOnPlatform = Globals.TryParseInt(str[3], -1);
		}
		if (str.GetUpperBound(0) >= 4){
			IsRevoked = Globals.TryParseInt(str[4], 0) == 1;
		}
	}

	public void DeleteFolder(){
		// Removes the cached "puzzles/<ID>/" folder that holds the downloaded images.
		PackDownloadManager.DeleteCachedFolder(PackDownloadManager.GetCachedPath(string.Format("puzzles/{0}/", ID)));
	}
	
	/// <summary>
	/// Each puzzle counts for three stars, for example 4 stars out of 2 puzzles gives 4/6 = 66,
	/// truncated. No children gives 0.
	/// </summary>
	public int CalculateProgressPercentage(){
		int finished = 0;
		for (int loop = 0; loop < ListChildren.Count; loop++){
			if (ListChildren[loop] != null){
				PackDataItem packItem = ListChildren[loop] as PackDataItem;
				if (packItem != null){
					if (packItem.CompletedStars[0]){finished++;}
					if (packItem.CompletedStars[1]){finished++;}
					if (packItem.CompletedStars[2]){finished++;}
				}
			}
		}
		
		// Children that are not items still count in the denominator but add no stars.
		finished = (ListChildren.Count == 0) ? 0 : (int)(((float)finished / (float)(ListChildren.Count * 3)) * 100);
		return finished;
	}
}
