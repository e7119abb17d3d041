using UnityEngine;

/// <summary>
/// The loading panel shown while a puzzle picture downloads, before the Puzzle builds the game.
/// Declared for the build; the puzzle issue fills it.
/// </summary>
public class LoadingGameBehaviour : NorvitiaPanel
{
    public bool isFromStartup = false;

    public override Transform GetPanelTransform()
    {
        throw new System.NotImplementedException();
    }

    public override PANEL_TYPE GetPanelType()
    {
        throw new System.NotImplementedException();
    }

    public void UpdateDownloadStatus(float progress)
    {
        throw new System.NotImplementedException();
    }

    public void DownloadFinished()
    {
        throw new System.NotImplementedException();
    }
}
