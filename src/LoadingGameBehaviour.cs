using UnityEngine;
using System.Collections;

/// <summary>
/// The loading panel shown while a puzzle picture downloads. Once the picture is in the Puzzle
/// (PacksBehaviour hands it over and calls DownloadFinished) the Puzzle builds the board, and the
/// panel and the menu bar go to show it.
/// </summary>
public class LoadingGameBehaviour : NorvitiaPanel
{
    public tk2dTextMesh LabelLoading;
    public bool isFromStartup = false;
    private bool isCreating = false;

    public override Transform GetPanelTransform()
    {
        return SceneMain.Instance.TransformPanelMainLoadingGame;
    }

    public override PANEL_TYPE GetPanelType()
    {
        return PANEL_TYPE.MAIN;
    }

    public override bool HasAds()
    {
        return false;
    }

    public override void OnShow()
    {
        Puzzle puzzle = SceneMain.Instance.ThePuzzle;
        PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
        PackDataItem item = puzzle.CurrentPackDataItem;

        // Started from the start screen (the tutorial, or the puzzle resumed at launch) there is no
        // menu behind, so the loading background covers the screen.
        SceneMain.Instance.SpriteLoadingBackground.gameObject.SetActive(isFromStartup);
        if (!isFromStartup)
        {
            // The back bar goes back to the puzzle's options while the picture downloads.
            SceneMain.Instance.OnPanelBarBackClicked = packs.CancelDownloadTextureMain;
        }
        UpdateDownloadStatus(0f);

        if (item == null)
        {
            // Nothing chosen to load: back to the puzzles.
            packs.Activate();
            return;
        }

        // A picture that came for another puzzle's options is not this one's: its own is waited for.
        packs.isLoadingGame = packs.isLoadingGame && puzzle.TexturePuzzle != null && puzzle.TexturePuzzle.name == item.ID;
        if (packs.isLoadingGame)
        {
            // The picture came while the puzzle's options were showing.
            DownloadFinished();
        }
        else if (item.DownloadedTexture)
        {
            // Played before in this session: the puzzle may still hold the picture, else it is
            // fetched again (from the cache).
            if (puzzle.TexturePuzzle != null && puzzle.TexturePuzzle.name == item.ID)
            {
                packs.isLoadingGame = true;
                DownloadFinished();
            }
            else
            {
                item.DownloadedTexture = false;
                packs.DownloadTextureMain();
            }
        }
    }

    public override void OnHide()
    {
        isCreating = false;
        SceneMain.Instance.SpriteLoadingBackground.gameObject.SetActive(false);
    }

    public void UpdateDownloadStatus(float progress)
    {
        LabelLoading.text = Globals.textManager.GetText("LOADING") + " " + Mathf.RoundToInt(Mathf.Clamp01(progress) * 100f) + "%";
        LabelLoading.maxChars = LabelLoading.text.Length;
        LabelLoading.Commit();
    }

    /// <summary>
    /// The picture is in the Puzzle: the board is built on the next frame, once the panel shows
    /// that it is complete.
    /// </summary>
    public void DownloadFinished()
    {
        if (isCreating)
        {
            return;
        }
        isCreating = true;
        UpdateDownloadStatus(1f);
        StartCoroutine(ThreadCreatePuzzle());
    }

    private IEnumerator ThreadCreatePuzzle()
    {
        yield return null;

        Puzzle puzzle = SceneMain.Instance.ThePuzzle;
        puzzle.CreatePuzzle();
        SceneMain.Instance.ThePacksBehaviour.isLoadingGame = false;

        // Hiding the menu bar takes the panel with it; the panel's hiding shows the board.
        if (SceneMain.Instance.TheGameMenuBehaviour.PanelState == PANEL_STATE.SHOWING)
        {
            SceneMain.Instance.TheGameMenuBehaviour.Activate();
        }
        if (PanelState == PANEL_STATE.SHOWING)
        {
            Activate();
        }
        puzzle.Show(true);
    }
}
