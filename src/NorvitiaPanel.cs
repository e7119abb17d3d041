/*
 * Base class for UI panels that occupy one of three slots (main, bar and extra bar), whose current
 * occupants are stored on SceneMain. Showing a panel hides the panel already in its slot and
 * registers itself there. Bar and extra-bar panels slide with a tween, while main panels jump into
 * place and finish at once. Hiding a bar also hides the open main panel, and main panels toggle
 * the UI background and the puzzle's visibility. Subclasses supply the transform and slot type and
 * react through the On hooks.
 */
using KxTween;
using UnityEngine;

public abstract class NorvitiaPanel : NorvitiaMonoBehaviour
{
    public enum PANEL_STATE
    {
        SHOWING = 1,
        HIDING = 2
    }

    public enum PANEL_TYPE
    {
        BAR = 1,
        MAIN = 2,
        EXTRA_BAR = 3
    }

    /// <summary>
    /// PanelState changes as soon as Show or Hide runs, while IsActive stays true until a hide
    /// tween finishes.
    /// </summary>
    public PANEL_STATE PanelState = PANEL_STATE.HIDING;
    public bool IsActive = false;

    public const float PANEL_SHOW_TIME = 0.5f;
    public const float PANEL_HIDE_TIME = 0.5f;
    /// <summary>
    /// Local y that marks a panel parked off-screen; it is compared after an int cast, so 5000.7
    /// also matches.
    /// </summary>
    public const int HIDDEN_Y = 5000;

    public abstract Transform GetPanelTransform();
    public abstract PANEL_TYPE GetPanelType();

    /// <summary>
    /// A forceLength of -1 means the default 0.5-second duration; the panel toggles between showing
    /// and hiding according to PanelState.
    /// </summary>
    public void Activate(float forceLength = -1)
    {
        switch (PanelState)
        {
            case PANEL_STATE.SHOWING:
                Hide((forceLength == -1) ? PANEL_HIDE_TIME : forceLength, true);
                break;
            case PANEL_STATE.HIDING:
                Show((forceLength == -1) ? PANEL_SHOW_TIME : forceLength);
                break;
        }

        // After the toggle, the startup screen is activated if no puzzle is active or generating
        // and no main panel is open.
        if (SceneMain.Instance.ThePuzzle.PuzzleState == Puzzle.PUZZLE_STATE.NONE && 
            !SceneMain.Instance.ThePuzzle.isGenerating && 
            SceneMain.Instance.CurrentMainPanel == null)
        {
            SceneMain.Instance.TheStartupBehaviour.Activate();
        }
    }

    public void Show(float length)
    {
        ShowPanel(GetPanelType(), GetPanelTransform(), length);

        if (GetPanelType() == PANEL_TYPE.MAIN && SceneMain.Instance.GoUiBackground != null)
        {
            SceneMain.Instance.GoUiBackground.SetActive(true);
        }

        OnShow();
    }

    public void Hide(float length, bool hideAd = true)
    {
        HidePanel(GetPanelType(), GetPanelTransform(), length);

        if (GetPanelType() == PANEL_TYPE.BAR)
        {
            if (SceneMain.Instance.CurrentMainPanel != null)
            {
                // Hiding a bar closes the open main panel with the same duration.
                SceneMain.Instance.CurrentMainPanel.Hide(length);
            }
        }

        if (GetPanelType() == PANEL_TYPE.MAIN)
        {
            if (SceneMain.Instance.ThePuzzle != null)
            {
                SceneMain.Instance.ThePuzzle.Show(false);
            }
        }

        if (GetPanelType() == PANEL_TYPE.MAIN && SceneMain.Instance.GoUiBackground != null)
        {
            SceneMain.Instance.GoUiBackground.SetActive(false);
        }

        OnHide();
    }

    public void ShowPanel(PANEL_TYPE panelType, Transform thePanel, float length)
    {
        Vector3 positionHide = GetHidePosition(panelType);
        Vector3 positionShow = GetShowPosition(panelType);

        NorvitiaPanel currentPanelObj = GetCurrentPanel(panelType);
        // A parked panel is first passed to SetWithCurrentZ with the hide position, so the slide
        // starts from there rather than from y 5000.
        if ((int)thePanel.localPosition.y == HIDDEN_Y)
        {
            thePanel.SetWithCurrentZ(positionHide);
        }
        thePanel.gameObject.SetActive(true);

        if (currentPanelObj != null)
        {
            // The previous occupant is hidden before SetCurrentPanel because its HidePanel clears
            // the slot, which would otherwise erase this registration; it passes hideAd false.
            currentPanelObj.Hide(length, false);
        }
        SetCurrentPanel(panelType, this);

        if (panelType == PANEL_TYPE.BAR || panelType == PANEL_TYPE.EXTRA_BAR)
        {
            TweenXYZ.Add(thePanel.gameObject, length, new Vector3(positionShow.x, positionShow.y, thePanel.localPosition.z)).EaseOutSine().Then(TweenFinishedShowPanel);
        }
        else
        {
            // Main panels skip the tween: the finish callback, which hides the puzzle, runs first,
            // and then the position is set directly.
            TweenFinishedShowPanel();
            thePanel.localPosition = new Vector3(positionShow.x, positionShow.y, thePanel.localPosition.z);
        }

        PanelState = PANEL_STATE.SHOWING;
        IsActive = true;
    }

    public void HidePanel(PANEL_TYPE panelType, Transform thePanel, float length)
    {
        Vector3 positionHide = GetHidePosition(panelType);

        // The slot is cleared at once, before any tween finishes.
        SetCurrentPanel(panelType, null);

        if (panelType == PANEL_TYPE.BAR || panelType == PANEL_TYPE.EXTRA_BAR)
        {
            // Bar panels deactivate and clear IsActive only in the tween callback; main panels do
            // so synchronously.
            TweenXYZ.Add(thePanel.gameObject, length, new Vector3(positionHide.x, positionHide.y, thePanel.localPosition.z)).EaseOutSine().Then(TweenFinishedHidePanel);
        }
        else
        {
            TweenFinishedHidePanel();
            thePanel.localPosition = new Vector3(positionHide.x, positionHide.y, thePanel.localPosition.z);
        }

        PanelState = PANEL_STATE.HIDING;
    }

    public NorvitiaPanel GetCurrentPanel(PANEL_TYPE panelType)
    {
        NorvitiaPanel ret = null;
        switch (panelType)
        {
            case PANEL_TYPE.MAIN:
                ret = SceneMain.Instance.CurrentMainPanel;
                break;
            case PANEL_TYPE.BAR:
                ret = SceneMain.Instance.CurrentBarPanel;
                break;
            case PANEL_TYPE.EXTRA_BAR:
                ret = SceneMain.Instance.CurrentExtraBarPanel;
                break;
        }

        return ret;
    }

    public void SetCurrentPanel(PANEL_TYPE panelType, NorvitiaPanel setPanel)
    {
        switch (panelType)
        {
            case PANEL_TYPE.MAIN:
                SceneMain.Instance.CurrentMainPanel = setPanel;
                break;
            case PANEL_TYPE.BAR:
                SceneMain.Instance.CurrentBarPanel = setPanel;
                break;
            case PANEL_TYPE.EXTRA_BAR:
                SceneMain.Instance.CurrentExtraBarPanel = setPanel;
                break;
        }
    }

    public Vector3 GetShowPosition(PANEL_TYPE panelType)
    {
        Vector3 ret = Vector3.zero;
        switch (panelType)
        {
            case PANEL_TYPE.MAIN:
                ret = SceneMain.POSITION_MAIN_PANEL_SHOW;
                break;
            case PANEL_TYPE.BAR:
                ret = SceneMain.POSITION_BAR_PANEL_SHOW;
                break;
            case PANEL_TYPE.EXTRA_BAR:
                ret = SceneMain.POSITION_EXTRA_BAR_PANEL_SHOW;
                break;
        }

        return ret;
    }

    public Vector3 GetHidePosition(PANEL_TYPE panelType)
    {
        Vector3 ret = Vector3.zero;
        switch (panelType)
        {
            case PANEL_TYPE.MAIN:
                ret = SceneMain.POSITION_MAIN_PANEL_HIDE;
                break;
            case PANEL_TYPE.BAR:
                ret = SceneMain.POSITION_BAR_PANEL_HIDE;
                break;
            case PANEL_TYPE.EXTRA_BAR:
                ret = SceneMain.POSITION_EXTRA_BAR_PANEL_HIDE;
                break;
        }

        return ret;
    }

    public void TweenFinishedShowPanel()
    {
        OnShowFinished();

        if (GetPanelType() == PANEL_TYPE.MAIN)
        {
            SceneMain.Instance.ThePuzzle.Hide();
        }
    }

    public void TweenFinishedHidePanel()
    {
        OnHideFinished();
        GetPanelTransform().gameObject.SetActive(false);
        IsActive = false;
    }

    public virtual bool HasAds()
    {
        return true;
    }

    public virtual void OnShow()
    {
    }

    public virtual void OnHide()
    {
    }

    public virtual void OnShowFinished()
    {
    }

    public virtual void OnHideFinished()
    {
    }
}
