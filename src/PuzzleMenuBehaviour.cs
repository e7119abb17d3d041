/*
 * Puzzle menu bar panel whose action buttons forward to SceneMain.Instance.ThePuzzle. While
 * Globals.options.TutorialPuzzleMenuShown is false, each show turns on four tutorial labels and
 * fades a black overlay to 0.8 alpha, and each hide fades it back to 0 and then switches it off.
 * Pressing any action button other than close calls CloseTutorialMessage, which sets the flag and
 * hides the labels and overlay at once, so later shows skip the tutorial. TweenFadeBlack holds the
 * single running overlay fade, and both OnShow and OnHide stop it before starting another.
 */
using UnityEngine;
using KxTween;
public class PuzzleMenuBehaviour : NorvitiaPanel
{
    #region --------------- unity lifecycle ---------------
    public tk2dBaseSprite SpriteButtonShowEdges;
    public tk2dBaseSprite SpriteButtonFullPreview;
    public tk2dBaseSprite SpriteButtonWindowPreview;
    public tk2dBaseSprite SpriteButtonPause;
    public tk2dBaseSprite SpriteButtonLock;
    public GameObject GoLabelTutorialShowEdges;
    public GameObject GoLabelTutorialFullPreview;
    public GameObject GoLabelTutorialWindowPreview;
    public GameObject GoLabelTutorialScatter;
    public GameObject GoPause;
    public GameObject GoLock;
    public Tween TweenFadeBlack;
    public static Color COLOR_ACTIVE = new Color(0.7294118F, 0.1098039F, 0.1647059F, 1F);
    public static Color COLOR_NOTACTIVE = new Color(1F, 1F, 1F, 1F);
    /// <summary>
    /// NorvitiaPanel overrides: the panel sits under SceneMain's puzzle-menu bar transform and
    /// reports itself as an EXTRA_BAR panel.
    /// </summary>
    public override Transform GetPanelTransform()
    {
        return SceneMain.Instance.TransformPanelBarPuzzleMenu;
    }
    public override NorvitiaPanel.PANEL_TYPE GetPanelType()
    {
        return NorvitiaPanel.PANEL_TYPE.EXTRA_BAR;
    }
    private void Start()
    {
    }
    #endregion
    public override void OnHideFinished()
    {
        base.OnHideFinished();
    }
    public override void OnShow()
    {
        // Stopping the previous fade keeps an unfinished fade-out from OnHide from changing the
        // overlay while it fades back in.
        if ((TweenFadeBlack != null))
        {
            TweenFadeBlack.Stop();
            TweenFadeBlack = null;
        }
        if (!Globals.options.TutorialPuzzleMenuShown)
        {
            // first time open we show tutorial   
            GoLabelTutorialShowEdges.SetActive(true);
            GoLabelTutorialFullPreview.SetActive(true);
            GoLabelTutorialWindowPreview.SetActive(true);
            GoLabelTutorialScatter.SetActive(true);
            // The overlay is made fully transparent and activated before the tween, so it fades
            // from alpha 0 to 0.8 over 0.5 seconds.
            SceneMain.Instance.SpriteOverlayBlackBackgroundGame.color = new Color(0F, 0F, 0F, 0F);
            SceneMain.Instance.SpriteOverlayBlackBackgroundGame.gameObject.SetActive(true);
            TweenFadeBlack = KxTween.TweenTKSpriteCA.Add(SceneMain.Instance.SpriteOverlayBlackBackgroundGame.gameObject, 0.5F, new Color(0F, 0F, 0F, 0.8F));
        }
        // for pc & mac we dont show lock
        if (((NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore) 
                    || (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC)))
        {
            GoLock.SetActive(false);
            // With the lock hidden, pause moves 90 units up; the else branch puts it back at its
            // local origin, so each show sets its place again.
            GoPause.transform.localPosition = new Vector3(0F, 90F, 0F);
        }
        else
        {
            GoLock.SetActive(true);
            GoPause.transform.localPosition = new Vector3(0F, 0F, 0F);
        }
    }
    public override void OnHide()
    {
        if ((TweenFadeBlack != null))
        {
            TweenFadeBlack.Stop();
            TweenFadeBlack = null;
        }
        // Once CloseTutorialMessage has run, the flag is set and the overlay is already off, so no
        // fade-out is started.
        if (!Globals.options.TutorialPuzzleMenuShown)
        {
            // When the 0.5-second fade to alpha 0 ends, TweenFadeOutBlackCompleted deactivates the
            // overlay object.
            TweenFadeBlack = KxTween.TweenTKSpriteCA.Add(SceneMain.Instance.SpriteOverlayBlackBackgroundGame.gameObject, 0.5F, new Color(0F, 0F, 0F, 0F)).Then(new KxTween.Callback(TweenFadeOutBlackCompleted));
        }
    }
    public void TweenFadeOutBlackCompleted()
    {
        SceneMain.Instance.SpriteOverlayBlackBackgroundGame.gameObject.SetActive(false);
    }
    private void CloseTutorialMessage()
    {
        // The flag check makes this run only once; it switches the overlay off at once, without a
        // fade.
        if (!Globals.options.TutorialPuzzleMenuShown)
        {
            Globals.options.TutorialPuzzleMenuShown = true;
            SceneMain.Instance.SpriteOverlayBlackBackgroundGame.gameObject.SetActive(false);
            GoLabelTutorialShowEdges.SetActive(false);
            GoLabelTutorialFullPreview.SetActive(false);
            GoLabelTutorialWindowPreview.SetActive(false);
            GoLabelTutorialScatter.SetActive(false);
        }
    }
    public void ButtonShowEdges()
    {
        SceneMain.Instance.ThePuzzle.ActivateEdgePieces();
        CloseTutorialMessage();
    }
    public void ButtonFullPreview()
    {
        SceneMain.Instance.ThePuzzle.ActivateFullPreview();
        CloseTutorialMessage();
    }
    public void ButtonPreviewWindow()
    {
        SceneMain.Instance.ThePuzzle.ActivatePreviewWindow();
        CloseTutorialMessage();
    }
    public void ButtonMovePieces()
    {
        SceneMain.Instance.ThePuzzle.ScatterPieces();
        CloseTutorialMessage();
    }
    public void ButtonClose()
    {
        // Unlike the other buttons it does not call CloseTutorialMessage, so the tutorial flag
        // stays unset.
        SceneMain.Instance.ThePuzzleMenuBehaviour.Activate(-1F);
    }
    public void ButtonPause()
    {
        SceneMain.Instance.ThePuzzle.ActivatePause();
        CloseTutorialMessage();
    }
    public void ButtonLock()
    {
        SceneMain.Instance.ThePuzzle.ActivateLock();
        CloseTutorialMessage();
    }
}
