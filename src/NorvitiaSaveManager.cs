using UnityEngine;

/// <summary>
/// Loads and saves everything the game keeps: options, goals, packs and the feed's options.
/// </summary>
public class NorvitiaSaveManager
{
    /// <summary>
    /// Reads the options, goals and packs (every saveType gives the local save, see NorvitiaSave),
    /// then the feed's options.
    /// </summary>
    public void Load(NorvitiaSave.SaveType saveType)
    {
        if (Globals.options != null)
        {
            Globals.options.Load(saveType);
        }
        if (Globals.goalManager != null)
        {
            Globals.goalManager.Load(saveType);
        }
        if (SceneMain.Instance != null && SceneMain.Instance.ThePacksBehaviour != null)
        {
            SceneMain.Instance.ThePacksBehaviour.Load(saveType);
        }
        OnlineOptions.Load();
    }

    /// <summary>
    /// saveLocal writes the options, goals and packs to the local save and flushes it to disk.
    /// saveCloud calls NorvitiaSave.Upload, which sends nothing (the cloud save is not rebuilt).
    /// </summary>
    public void Save(bool saveCloud, bool saveLocal)
    {
        if (saveLocal)
        {
            if (Globals.options != null)
            {
                Globals.options.Save();
            }
            if (Globals.goalManager != null)
            {
                Globals.goalManager.Save();
            }
            if (SceneMain.Instance != null && SceneMain.Instance.ThePacksBehaviour != null)
            {
                SceneMain.Instance.ThePacksBehaviour.Save();
            }
            PlayerPrefs.Save();
        }
        if (saveCloud)
        {
            NorvitiaSave.Upload();
        }
    }

    /// <summary>
    /// One-time tidy of a loaded save: the in-progress list keeps each puzzle once, and only the
    /// puzzles whose saved pieces ("s.s.id.pieces") are still there.
    /// </summary>
    public void Clean()
    {
        if (Globals.options == null)
        {
            return;
        }
        string cleaned = "";
        string[] list = Globals.options.InProgress.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < list.Length; i++)
        {
            if (!("|" + cleaned).Contains("|" + list[i] + "|") && PlayerPrefs.HasKey("s.s." + list[i] + ".pieces"))
            {
                cleaned += list[i] + "|";
            }
        }
        Globals.options.InProgress = cleaned;
    }
}
