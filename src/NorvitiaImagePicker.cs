using System.IO;
using UnityEngine;

/// <summary>
/// Custom photos: picking a picture, rotating it, and saving or sharing a finished puzzle.
/// A photo is kept as the files the "custom" group's items are read from: ID.bin (600 square),
/// ID-2x.bin (1200), ID-preview.bin (150) and ID-preview-2x.bin (300), all JPEG.
/// </summary>
public class NorvitiaImagePicker : MonoBehaviour
{
    public const int MAIN_SIZE = 600;
    public const int PREVIEW_SIZE = 150;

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

    /// <summary>
    /// The system picker hands the chosen file; its centre square becomes a new photo. IDs are
    /// "custom-" (the mark of a photo's puzzle in progress and goals) and a time stamp, so the
    /// newest photo comes first in the list.
    /// </summary>
    public void SelectImageAlbum()
    {
        string path = FilePicker.OpenFile();
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            return;
        }
        Texture2D picture = new Texture2D(1, 1, TextureFormat.RGB24, false);
        if (!picture.LoadImage(File.ReadAllBytes(path)))
        {
            Globals.Log("Not a picture: " + path);
            return;
        }
        int side = Mathf.Min(picture.width, picture.height);
        Texture2D main = Scale(picture, (picture.width - side) / 2, (picture.height - side) / 2, side, MAIN_SIZE * 2);
        WritePhoto("custom-" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff"), main);

        PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
        packs.UpdateCustomPhotoGroup();
        packs.lastScrollPosition = 0f;
        packs.ShowList(packs.CustomPhotoPackDataGroup);
    }

    /// <summary>
    /// Turns the photo a quarter clockwise and writes its files again.
    /// </summary>
    public void RotateImage(PackDataItem item)
    {
        string path = GetCustomFolder() + "/" + item.ID + "-2x.bin";
        if (!File.Exists(path))
        {
            return;
        }
        Texture2D picture = new Texture2D(1, 1, TextureFormat.RGB24, false);
        picture.LoadImage(File.ReadAllBytes(path));
        int n = picture.width;
        Texture2D turned = new Texture2D(n, n, TextureFormat.RGB24, false);
        for (int y = 0; y < n; y++)
        {
            for (int x = 0; x < n; x++)
            {
                turned.SetPixel(x, y, picture.GetPixel(n - 1 - y, x));
            }
        }
        WritePhoto(item.ID, turned);
        item.TextureMain = null;
    }

    /// <summary>
    /// Desktop: the finished puzzle's picture is written as a JPEG to the Pictures folder in the
    /// game's data folder (Application.persistentDataPath).
    /// </summary>
    public void SavePuzzle()
    {
        Puzzle puzzle = SceneMain.Instance.ThePuzzle;
        if (puzzle.TextureBoard == null)
        {
            return;
        }
        string folder = Application.persistentDataPath + "/Pictures";
        Directory.CreateDirectory(folder);
        string name = (puzzle.CurrentPackDataItem != null) ? puzzle.CurrentPackDataItem.ID : "puzzle";
        string path = folder + "/" + name + ".jpg";
        File.WriteAllBytes(path, puzzle.TextureBoard.EncodeToJPG(90));
        SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("SAVE PICTURE", "") + ": " + path, "star-list-on", false, false, null, 3f);
    }

    /// <summary>
    /// The PC has no share sheet (Globals.HasSharePuzzle is false and its button hidden), so
    /// sharing saves the picture as the desktop button does.
    /// </summary>
    public void SharePuzzle()
    {
        SavePuzzle();
    }

    private void WritePhoto(string id, Texture2D main)
    {
        string file = GetCustomFolder() + "/" + id;
        Directory.CreateDirectory(GetCustomFolder());
        File.WriteAllBytes(file + "-2x.bin", main.EncodeToJPG(90));
        File.WriteAllBytes(file + ".bin", Scale(main, 0, 0, main.width, MAIN_SIZE).EncodeToJPG(90));
        File.WriteAllBytes(file + "-preview-2x.bin", Scale(main, 0, 0, main.width, PREVIEW_SIZE * 2).EncodeToJPG(90));
        File.WriteAllBytes(file + "-preview.bin", Scale(main, 0, 0, main.width, PREVIEW_SIZE).EncodeToJPG(90));
    }

    /// <summary>
    /// The square at (x0, y0) of the given side, scaled to size: each pixel is the average of the
    /// source pixels it covers (the nearest one when enlarging).
    /// </summary>
    private static Texture2D Scale(Texture2D source, int x0, int y0, int side, int size)
    {
        Texture2D result = new Texture2D(size, size, TextureFormat.RGB24, false);
        float step = side / (float)size;
        for (int y = 0; y < size; y++)
        {
            int sy0 = y0 + (int)(y * step);
            int sy1 = Mathf.Max(sy0 + 1, y0 + (int)((y + 1) * step));
            for (int x = 0; x < size; x++)
            {
                int sx0 = x0 + (int)(x * step);
                int sx1 = Mathf.Max(sx0 + 1, x0 + (int)((x + 1) * step));
                float r = 0, g = 0, b = 0;
                for (int sy = sy0; sy < sy1; sy++)
                {
                    for (int sx = sx0; sx < sx1; sx++)
                    {
                        Color c = source.GetPixel(sx, sy);
                        r += c.r;
                        g += c.g;
                        b += c.b;
                    }
                }
                int count = (sy1 - sy0) * (sx1 - sx0);
                result.SetPixel(x, y, new Color(r / count, g / count, b / count, 1f));
            }
        }
        result.Apply();
        return result;
    }
}
