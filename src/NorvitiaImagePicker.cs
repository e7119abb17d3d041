using UnityEngine;

/// <summary>
/// Custom photos: picking a picture, rotating it, and saving or sharing a finished puzzle.
/// Declared for the build; the custom photos issue fills it.
/// </summary>
public class NorvitiaImagePicker : MonoBehaviour
{
    public static string GetCustomFolder()
    {
        throw new System.NotImplementedException();
    }

    public void Setup()
    {
        throw new System.NotImplementedException();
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
