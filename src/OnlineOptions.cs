/*
 * Holds app-wide settings as static fields that start from built-in defaults and can be replaced
 * by a settings text and kept in the save store. ProcessText takes text of the form
 * key=value;key=value, assigns each recognized key to its field and then writes every field back
 * through Save. Load reads the saved values and falls back to whatever each field holds at that
 * moment, so a Load restores the last saved settings over the defaults. Both Save and Load do
 * nothing while Globals.saveManager is null.
 */
using UnityEngine;

public class OnlineOptions {

	/// <summary>
	/// Integer settings start at these values; a parsed value that is not a valid int becomes 0,
	/// not the default.
	/// </summary>
	public static int showad1 = 1;
    public static int showad2 = 1;
    public static int showad3 = 1;
	public static int showad4 = 1;
    public static int numlevelsad4 = 5;
    public static int showrating = 0;
    public static int interstitialsetup = 0;
    public static string interstitialsetup2 = "ironsource";
	public static string assetbundleurl = "https://cdn.puzzlestudio.example/app/assets/jigsawpuzzleepic/";

    public static string feedurl = "https://cdn.puzzlestudio.example/app/feed/";
	
	/// <summary>
	/// code and codemessage start empty and change only through the settings text or a Load.
	/// </summary>
	public static string code = "";
	public static string codemessage = "";
	
	public static int updatecheck = 0;
    public static string salemessage2 = "";
	public static string salepacks = "";
	
	public static int showadnewgame = 1;
	public static int numsecsadnewgame = 360;
	public static int numgamesadnewgame = 5;

	/// <summary>
	/// The default comes from a constant in Globals and can be replaced by the krxaccaddress key.
	/// </summary>
	public static string krxaccaddress = Globals.NORVITIA_ACC_URL;

	public static int krxaccenabled = 1;
	public static string clearpuzzlecache = "";

	public static string updatedpuzzlestext = "";

	/// <summary>
	/// Comma-separated group names kept as one string; the settings text replaces the whole string,
	/// not single entries.
	/// </summary>
	public static string packgrouporder = "sales,popular,newest,epicnature,animals,cityscapes,colorful,cuisine," +
	                                      "nature,flowers,seasons,geography,hobbies,celebrations,seascapes,travel," +
	                                      "various,art,kids,unknown";

	public static string packsalesid = "group sales";

    /// <summary>
    /// These constants are not in RetrieveValue, Save or Load, so neither the settings text nor the
    /// save store can change them.
    /// </summary>
    public const string assetsUrlFacebook = "https://www.puzzlestudio.example/onlinegames/jigsawpuzzleepic/assets/";
    public const string assetsUrlNorvitia = "https://www.puzzlestudio.example/assets/jigsawpuzzleepic/";

    /// <summary>
    /// Save runs even when ParseText returns early on empty text, so the current values are written
    /// back in that case too.
    /// </summary>
    public static void ProcessText(string text) {
		ParseText(text);
		Save();
    }

    static void ParseText(string text) {
		if (string.IsNullOrEmpty(text)) {
			return;
        }

		//showad1=0;showad2=0;showad3=0;showad4=0;numlevelsad4=10;showrating=0;interstitialsetup=0;interstitialsetup2=admob;

        string[] lines = text.Replace("\n", "").Replace("\r", "").Split(';');
        foreach (string line in lines) {
            string[] info = line.Split('=');
            // At least a key and a value are needed, and only the first two parts are used, so in
            // "a=b=c" the value is "b" and "c" is dropped.
            if (info.GetUpperBound(0) >= 1) {
                RetrieveValue(info[0].Trim(), info[1].Trim());
            }
        }
    }

	/// <summary>
	/// Returns 0 for text that is not an int or that overflows int, such as "abc" or "3000000000";
	/// callers cannot tell that from a real 0.
	/// </summary>
	static int TryParseInt(string s) {
		int i = 0;

		if (int.TryParse(s, out i)) {
			return i;
        }
		return 0;
    }

    /// <summary>
    /// Keys match exactly and case-sensitively, and unknown keys are ignored. When a key repeats,
    /// the last one in the text wins because each case simply overwrites its field. String keys
    /// accept any trimmed value, including an empty one.
    /// </summary>
    static void RetrieveValue(string key, string value) {
        switch (key) {
			case "showad1": showad1 = TryParseInt(value); break;
			case "showad2": showad2 = TryParseInt(value); break;
			case "showad3": showad3 = TryParseInt(value); break;
			case "showad4": showad4 = TryParseInt(value); break;
			case "numlevelsad4": numlevelsad4 = TryParseInt(value); break;
            case "showrating": showrating = TryParseInt(value); break;
            case "interstitialsetup": interstitialsetup = TryParseInt(value); break;
            case "interstitialsetup2": interstitialsetup2 = value; break;
			case "assetbundleurl": assetbundleurl = value; break;
			case "feedurl": feedurl = value; break;
			case "code": code = value; break;
			case "codemessage": codemessage = value; break;
			case "updatecheck": updatecheck = TryParseInt(value); break;
			case "salemessage2": salemessage2 = value; break;
			case "salepacks": salepacks = value; break;
			case "showadnewgame": showadnewgame = TryParseInt(value); break;
			case "numsecsadnewgame": numsecsadnewgame = TryParseInt(value); break;
			case "numgamesadnewgame": numgamesadnewgame = TryParseInt(value); break;
			case "krxaccaddress": krxaccaddress = value; break;
			case "krxaccenabled": krxaccenabled = TryParseInt(value); break;
			case "clearpuzzlecache": clearpuzzlecache = value; break;
			case "updatedpuzzlestext": updatedpuzzlestext = value; break;
			case "packgrouporder": packgrouporder = value; break;
			case "packsalesid": packsalesid = value; break;
        }
    }

    /// <summary>
    /// Writes every field under a key with the "s.oo." prefix; the two constants are not saved.
    /// </summary>
    static void Save() {
		if (Globals.saveManager != null) {
			NorvitiaSave.SetInt("s.oo.showad1", showad1);
			NorvitiaSave.SetInt("s.oo.showad2", showad2);
			NorvitiaSave.SetInt("s.oo.showad3", showad3);
			NorvitiaSave.SetInt("s.oo.showad4", showad4);
			NorvitiaSave.SetInt("s.oo.numlevelsad4", numlevelsad4);
			NorvitiaSave.SetInt("s.oo.showrating", showrating);
            NorvitiaSave.SetInt("s.oo.interstitialsetup", interstitialsetup);
            NorvitiaSave.SetString("s.oo.interstitialsetup2", interstitialsetup2);
			NorvitiaSave.SetString("s.oo.assetbundleurl", assetbundleurl);
			NorvitiaSave.SetString("s.oo.feedurl", feedurl);
			NorvitiaSave.SetString("s.oo.code", code);
			NorvitiaSave.SetString("s.oo.codemessage", codemessage);
			NorvitiaSave.SetInt("s.oo.updatecheck", updatecheck);
			NorvitiaSave.SetString("s.oo.salemessage2", salemessage2);
			NorvitiaSave.SetString("s.oo.salepacks", salepacks);
			NorvitiaSave.SetInt("s.oo.showadnewgame", showadnewgame);
			NorvitiaSave.SetInt("s.oo.numsecsadnewgame", numsecsadnewgame);
			NorvitiaSave.SetInt("s.oo.numgamesadnewgame", numgamesadnewgame);
			NorvitiaSave.SetString("s.oo.krxaccaddress", krxaccaddress);
            NorvitiaSave.SetInt("s.oo.krxaccenabled", krxaccenabled);
			NorvitiaSave.SetString("s.oo.clearpuzzlecache", clearpuzzlecache);
			NorvitiaSave.SetString("s.oo.updatedpuzzlestext", updatedpuzzlestext);

			NorvitiaSave.SetString("s.oo.packgrouporder", packgrouporder);
			NorvitiaSave.SetString("s.oo.packsalesid", packsalesid);
        }
    }

	/// <summary>
	/// Each read passes the field's current value as the fallback, so keys that were never saved
	/// leave the field unchanged.
	/// </summary>
	public static void Load() {
		if (Globals.saveManager != null) {
			showad1 = NorvitiaSave.GetInt("s.oo.showad1", showad1);
			showad2 = NorvitiaSave.GetInt("s.oo.showad2", showad2);
			showad3 = NorvitiaSave.GetInt("s.oo.showad3", showad3);
			showad4 = NorvitiaSave.GetInt("s.oo.showad4", showad4);
			numlevelsad4 = NorvitiaSave.GetInt("s.oo.numlevelsad4", numlevelsad4);
			showrating = NorvitiaSave.GetInt("s.oo.showrating", showrating);
            interstitialsetup = NorvitiaSave.GetInt("s.oo.interstitialsetup", interstitialsetup);
            interstitialsetup2 = NorvitiaSave.GetString("s.oo.interstitialsetup2", interstitialsetup2);
			assetbundleurl = NorvitiaSave.GetString("s.oo.assetbundleurl", assetbundleurl);
			feedurl = NorvitiaSave.GetString("s.oo.feedurl", feedurl);
			code = NorvitiaSave.GetString("s.oo.code", code);
			codemessage = NorvitiaSave.GetString("s.oo.codemessage", codemessage);
			updatecheck = NorvitiaSave.GetInt("s.oo.updatecheck", updatecheck);
			salemessage2 = NorvitiaSave.GetString("s.oo.salemessage2", salemessage2);
			salepacks = NorvitiaSave.GetString("s.oo.salepacks", salepacks);
			showadnewgame = NorvitiaSave.GetInt("s.oo.showadnewgame", showadnewgame);
			numsecsadnewgame = NorvitiaSave.GetInt("s.oo.numsecsadnewgame", numsecsadnewgame);
			numgamesadnewgame = NorvitiaSave.GetInt("s.oo.numgamesadnewgame", numgamesadnewgame);
			krxaccaddress = NorvitiaSave.GetString("s.oo.krxaccaddress", krxaccaddress);
            krxaccenabled = NorvitiaSave.GetInt("s.oo.krxaccenabled", krxaccenabled);
			clearpuzzlecache = NorvitiaSave.GetString("s.oo.clearpuzzlecache", clearpuzzlecache);
			updatedpuzzlestext = NorvitiaSave.GetString("s.oo.updatedpuzzlestext", updatedpuzzlestext);

			packgrouporder = NorvitiaSave.GetString("s.oo.packgrouporder", packgrouporder);
			packsalesid = NorvitiaSave.GetString("s.oo.packsalesid", packsalesid);
		}
	}

}
