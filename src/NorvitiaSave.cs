using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's saved values, kept in PlayerPrefs (the local save). Set, Get and DeleteKey without a
/// save type work on the local save only.
///
/// Loading with SaveType.Cloud or SaveType.NorvitiaAccounts merges that saved copy with the local
/// one and returns the result without writing it anywhere: a key the copy lacks gives the local
/// value; otherwise OverwriteWith.Lowest/Highest keep the smaller/larger of the two (a missing
/// local value counts as the default; false is lower than true), CurrentSavetype takes the copy's
/// value, and a string merge callback gets (local, copy) and returns the merged string.
///
/// The cloud service and the account server are outside services and are not rebuilt: their saved
/// copies are stand-ins kept in PlayerPrefs under the prefixes "cloud:" and "norvitiaaccounts:".
/// Upload copies the local values set or deleted since the last upload into both copies.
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

    /// <summary>
    /// Keys changed since the last upload, with the value set (int, float or string), or null
    /// when the key was deleted.
    /// </summary>
    private static Dictionary<string, object> changedKeys = new Dictionary<string, object>();

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        changedKeys[key] = value;
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
        changedKeys[key] = value;
    }

    public static void SetBool(string key, bool value)
    {
        SetInt(key, value ? 1 : 0);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        changedKeys[key] = value;
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
        changedKeys[key] = null;
    }

    public static int GetInt(string key, int defaultValue, SaveType saveType = SaveType.Local, OverwriteWith overwriteWith = OverwriteWith.CurrentSavetype)
    {
        int local = PlayerPrefs.GetInt(key, defaultValue);
        return HasSavedCopy(key, saveType) ? Merge(local, PlayerPrefs.GetInt(GetCopyKey(key, saveType), defaultValue), overwriteWith) : local;
    }

    public static float GetFloat(string key, float defaultValue, SaveType saveType = SaveType.Local, OverwriteWith overwriteWith = OverwriteWith.CurrentSavetype)
    {
        float local = PlayerPrefs.GetFloat(key, defaultValue);
        return HasSavedCopy(key, saveType) ? Merge(local, PlayerPrefs.GetFloat(GetCopyKey(key, saveType), defaultValue), overwriteWith) : local;
    }

    /// Lowest and Highest keep the lower or higher of the local value and the saved copy; otherwise the copy wins.
    private static T Merge<T>(T local, T saved, OverwriteWith overwriteWith) where T : System.IComparable<T>
    {
        switch (overwriteWith)
        {
            case OverwriteWith.Lowest:
                return local.CompareTo(saved) <= 0 ? local : saved;
            case OverwriteWith.Highest:
                return local.CompareTo(saved) >= 0 ? local : saved;
        }
        return saved;
    }

    public static bool GetBool(string key, bool defaultValue, SaveType saveType = SaveType.Local, OverwriteWith overwriteWith = OverwriteWith.CurrentSavetype)
    {
        return GetInt(key, defaultValue ? 1 : 0, saveType, overwriteWith) != 0;
    }

    public static string GetString(string key, string defaultValue, SaveType saveType = SaveType.Local, System.Func<string, string, string> merge = null)
    {
        string local = PlayerPrefs.GetString(key, defaultValue);
        if (!HasSavedCopy(key, saveType))
        {
            return local;
        }
        string saved = PlayerPrefs.GetString(GetCopyKey(key, saveType), defaultValue);
        return (merge != null) ? merge(local, saved) : saved;
    }

    /// <summary>
    /// Sends the local values set or deleted since the last upload to the cloud and account
    /// copies.
    /// </summary>
    public static void Upload()
    {
        foreach (KeyValuePair<string, object> pair in changedKeys)
        {
            for (SaveType saveType = SaveType.Cloud; saveType <= SaveType.NorvitiaAccounts; saveType++)
            {
                string copyKey = GetCopyKey(pair.Key, saveType);
                if (pair.Value is int)
                {
                    PlayerPrefs.SetInt(copyKey, (int)pair.Value);
                }
                else if (pair.Value is float)
                {
                    PlayerPrefs.SetFloat(copyKey, (float)pair.Value);
                }
                else if (pair.Value is string)
                {
                    PlayerPrefs.SetString(copyKey, (string)pair.Value);
                }
                else
                {
                    PlayerPrefs.DeleteKey(copyKey);
                }
            }
        }
        changedKeys.Clear();
        PlayerPrefs.Save();
    }

    private static bool HasSavedCopy(string key, SaveType saveType)
    {
        return saveType != SaveType.Local && PlayerPrefs.HasKey(GetCopyKey(key, saveType));
    }

    private static string GetCopyKey(string key, SaveType saveType)
    {
        return (saveType == SaveType.Cloud ? "cloud:" : "norvitiaaccounts:") + key;
    }
}
