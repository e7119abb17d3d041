/*
 * Runs the main game menu bar. Each button activates a panel through SceneMain, then calls
 * CheckActiveButton, which tints that button with COLOR_ACTIVE while its panel is showing and
 * remembers it in LastActiveButton. ButtonPuzzles and ButtonShop share the pack browser, so they
 * clear its group, item and scroll position when switching between the puzzle list and the shop.
 * Hiding the bar clears the tint through DeactivateActiveButton.
 */
using UnityEngine;

public class GameMenuBehaviour : NorvitiaPanel
{
    public GameObject GoButtonExit;
    public tk2dBaseSprite SpriteButtonOptions;
    public tk2dBaseSprite SpriteButtonGoals;
    public tk2dBaseSprite SpriteButtonPuzzles;
    public tk2dBaseSprite SpriteButtonShop;
    /// <summary>
    /// The highlighted button. ButtonPuzzles and ButtonShop read it to tell which view the pack
    /// browser was last showing.
    /// </summary>
    public tk2dBaseSprite LastActiveButton;

    public static Color COLOR_ACTIVE = new Color( 0.7294118f, 0.10980392f, 0.16470589f, 1f );

    public static Color COLOR_NOTACTIVE = new Color( 1f, 1f, 1f, 1f );

    public override Transform GetPanelTransform()
    {
        return SceneMain.Instance.TransformPanelBarGameMenu;
    }

    public override PANEL_TYPE GetPanelType()
    {
        return PANEL_TYPE.BAR;
    }

    private void Start()
    {
    }

    public override void OnHideFinished()
    {
        base.OnHideFinished();
    }

    public override void OnShow()
    {
        // The exit button is shown only on Mac App Store and PC builds.
        GoButtonExit.SetActive(
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore ||
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC );
    }

    public override void OnHide()
    {
        DeactivateActiveButton();
    }

    public void DeactivateActiveButton()
    {
        CheckActiveButton( null, null );
    }

    public void CheckActiveButton(
        tk2dBaseSprite spriteButton,
        NorvitiaPanel thePanel )
    {
        // The previous highlight is always cleared first, so passing two nulls just removes it.
        if ( LastActiveButton != null )
        {
            LastActiveButton.color = COLOR_NOTACTIVE;
        }

        LastActiveButton = null;

        if ( spriteButton != null && thePanel != null )
        {
            // The tint follows the panel's state after the caller's Activate call. SHOWING gives
            // COLOR_ACTIVE. HIDING leaves the button white and, through the check below, forgets
            // it.
            spriteButton.color = thePanel.PanelState == PANEL_STATE.SHOWING ? COLOR_ACTIVE : COLOR_NOTACTIVE;
            LastActiveButton = spriteButton;
        }

        if ( thePanel != null && thePanel.PanelState == PANEL_STATE.HIDING )
        {
            LastActiveButton = null;
        }
    }

    public void ButtonGoals()
    {
        SceneMain.Instance.TheGoalList.Activate();
        CheckActiveButton( SpriteButtonGoals, SceneMain.Instance.TheGoalList );
    }

    public void ButtonOptions()
    {
        SceneMain.Instance.TheOptionsBehaviour.Activate();
        CheckActiveButton( SpriteButtonOptions, SceneMain.Instance.TheOptionsBehaviour );
    }

    public void ButtonClose()
    {
        SceneMain.Instance.TheGameMenuBehaviour.Activate();
        // The options button becomes LastActiveButton here without being tinted.
        LastActiveButton = SpriteButtonOptions;
    }

    public void ButtonPuzzles()
    {
        if ( SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup ==
             SceneMain.Instance.ThePacksBehaviour.PremiumDailyPackDataGroup )
        {
            SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = null;
            SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = null;
            SceneMain.Instance.ThePacksBehaviour.lastScrollPosition = 0f;
        }

        // Coming from the shop, the pack browser is activated and its selection cleared before the
        // final Activate below.
        if ( LastActiveButton == SpriteButtonShop )
        {
            SceneMain.Instance.ThePacksBehaviour.Activate();
            SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = null;
            SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = null;
            SceneMain.Instance.ThePacksBehaviour.lastScrollPosition = 0f;
        }

        if ( SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup ==
             SceneMain.Instance.ThePacksBehaviour.ShopPackDataGroup )
        {
            SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = null;
            SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = null;
        }

        // If the pack browser is hiding at this point, the game is saved before Activate is called
        // again.
        if ( SceneMain.Instance.ThePacksBehaviour.PanelState == PANEL_STATE.HIDING )
        {
            Globals.saveManager.Save( false, true );
        }

        SceneMain.Instance.ThePacksBehaviour.Activate();
        CheckActiveButton( SpriteButtonPuzzles, SceneMain.Instance.ThePacksBehaviour );
    }

    public void ButtonShop()
    {
        // Coming from the puzzle list, the browser is activated and its selection cleared,
        // mirroring ButtonPuzzles.
        if ( LastActiveButton == SpriteButtonPuzzles )
        {
            SceneMain.Instance.ThePacksBehaviour.Activate();
            SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = null;
            SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = null;
            SceneMain.Instance.ThePacksBehaviour.lastScrollPosition = 0f;
        }

        SceneMain.Instance.ThePacksBehaviour.Activate();

        // The shop list is shown only if the pack browser ended up active after Activate.
        if ( SceneMain.Instance.ThePacksBehaviour.IsActive )
        {
            SceneMain.Instance.ThePacksBehaviour.ShowList(
                SceneMain.Instance.ThePacksBehaviour.ShopPackDataGroup );
        }

        CheckActiveButton( SpriteButtonShop, SceneMain.Instance.ThePacksBehaviour );
    }

    public void ButtonExit()
    {
        Application.Quit();
    }
}
