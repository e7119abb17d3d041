using UnityEngine;

/// <summary>
/// The game's saved values, kept in PlayerPrefs (the local save).
///
/// The cloud save and the account server's save are outside services and are not rebuilt: a load
/// with SaveType.Cloud or SaveType.NorvitiaAccounts gives the local value (OverwriteWith and the
/// merge callback are not used), and Upload sends nothing.
/// </summary>
public static class NorvitiaSave
{
    public enum SaveType
    {
        Local,
        Cloud,
        NorvitiaAccounts
    }

    public enum OverwriteWith
    {
        Lowest,
        Highest,
        CurrentSavetype
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static void SetBool(string key, bool value)
    {
        SetInt(key, value ? 1 : 0);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public static int GetInt(string key, int defaultValue, SaveType saveType = SaveType.Local, OverwriteWith overwriteWith = OverwriteWith.CurrentSavetype)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static float GetFloat(string key, float defaultValue, SaveType saveType = SaveType.Local, OverwriteWith overwriteWith = OverwriteWith.CurrentSavetype)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public static bool GetBool(string key, bool defaultValue, SaveType saveType = SaveType.Local, OverwriteWith overwriteWith = OverwriteWith.CurrentSavetype)
    {
        return GetInt(key, defaultValue ? 1 : 0, saveType, overwriteWith) != 0;
    }

    public static string GetString(string key, string defaultValue, SaveType saveType = SaveType.Local, System.Func<string, string, string> merge = null)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    /// <summary>
    /// Sends nothing: the cloud and account saves are not rebuilt.
    /// </summary>
    public static void Upload()
    {
    }
}
