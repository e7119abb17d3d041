using UnityEngine;

/// <summary>
/// Custom photos: picking a picture, rotating it, and saving or sharing a finished puzzle.
/// Declared for the build; the custom photos issue fills it.
/// </summary>
public class NorvitiaImagePicker : MonoBehaviour
{
    /// <summary>
    /// Custom photos live where PackDataItem.GetDownloadUrl and PackDownloadManager.GetCachedPath
    /// put the "custom" group's files: puzzles/custom/ID.bin and ID-preview.bin.
    /// </summary>
    public static string GetCustomFolder()
    {
        return Application.persistentDataPath + "/puzzles/custom";
    }

    public void Setup()
    {
        PackDownloadManager.CreateCustomFolder();
    }

    public void SelectImageAlbum()
    {
        throw new System.NotImplementedException();
    }

    public void RotateImage(PackDataItem item)
    {
        throw new System.NotImplementedException();
    }

    public void SavePuzzle()
    {
        throw new System.NotImplementedException();
    }

    public void SharePuzzle()
    {
        throw new System.NotImplementedException();
    }
}
