/*
 * Runs the bar shown after a puzzle is finished. Show records the tutorial flag, writes the
 * elapsed time, queues the newly earned stars in order and activates the panel, while OnShow picks
 * which share and save buttons are visible. One second after Show, ProcessStar takes the first
 * queued star and tweens it in. Each tween's completion calls ProcessStar again and plays the star
 * sound, so stars appear one after another, each with its glow. ButtonNext loads the following
 * puzzle of the same group or falls back to ButtonPuzzles, which reopens the pack browser.
 */
using KxTween;

using System.Collections.Generic;

using UnityEngine;

public class FinishedMenuBehaviour : NorvitiaPanel
{
    public tk2dBaseSprite StarCompleted1;
    public tk2dBaseSprite StarCompleted2;
    public tk2dBaseSprite StarCompleted3;
    public tk2dTextMesh LabelTime;
    public tk2dBaseSprite SpriteShare;
    public GameObject GoParticleGlow1;
    public GameObject GoParticleGlow2;
    public GameObject GoParticleGlow3;
    public GameObject GoButtonSharePuzzle;
    public GameObject GoButtonSavePuzzle;
    public GameObject GoButtonSavePuzzleDesktop;
    public GameObject GoRecommended;
    public Material MaterialRecommended;
    /// <summary>
    /// Stars still waiting to animate. Show fills it in order 1, 2, 3 and ProcessStar consumes it
    /// from the front.
    /// </summary>
    private List<tk2dBaseSprite> ListStars = new List<tk2dBaseSprite>();
    /// <summary>
    /// Set by Show to the cached path of the current pack item's download URL, and left unchanged
    /// when no pack item is selected.
    /// </summary>
    public string sharePuzzleFile = "";
    /// <summary>
    /// Written by Show and read by OnShow, where it hides every share and save button.
    /// </summary>
    public bool isTutorialPuzzle;

    public static Color COLOR_ACTIVE = new Color(0.7294118f, 0.10980392f, 0.16470589f, 1f);

    public static Color COLOR_NOTACTIVE = new Color(1f, 1f, 1f, 1f);

    public override Transform GetPanelTransform()
    {
        return SceneMain.Instance.TransformPanelBarFinishedMenu;
    }

    public override PANEL_TYPE GetPanelType()
    {
        return PANEL_TYPE.EXTRA_BAR;
    }

    public override void OnHideFinished()
    {
        base.OnHideFinished();
    }

    public override void OnShow()
    {
        GoParticleGlow1.SetActive( false );
        GoParticleGlow2.SetActive( false );
        GoParticleGlow3.SetActive( false );

        if ( NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay )
        {
            SpriteShare.SetSprite( "icon-shareandroid" );
        }
        else
        {
            SpriteShare.SetSprite( "icon-shareios" );
        }

        // Neither share nor save available: all three buttons are hidden. Share available: the
        // mobile save and share buttons are shown. Only save available: the desktop save button is
        // shown alone.
        if ( !Globals.HasSharePuzzle() && !Globals.HasSavePuzzle() )
        {
            GoButtonSavePuzzleDesktop.SetActive( false );
            GoButtonSavePuzzle.SetActive( false );
            GoButtonSharePuzzle.SetActive( false );
        }
        else
        {
            if ( Globals.HasSharePuzzle() )
            {
                GoButtonSavePuzzleDesktop.SetActive( false );
                GoButtonSavePuzzle.SetActive( true );
                GoButtonSharePuzzle.SetActive( true );
            }
            else
            {
                GoButtonSavePuzzleDesktop.SetActive( true );
                GoButtonSavePuzzle.SetActive( false );
                GoButtonSharePuzzle.SetActive( false );
            }
        }

        // Tutorial overrides the choice above.
        if ( isTutorialPuzzle )
        {
            GoButtonSavePuzzleDesktop.SetActive( false );
            GoButtonSavePuzzle.SetActive( false );
            GoButtonSharePuzzle.SetActive( false );
        }
    }

    public override void OnHide()
    {
        // Hiding this bar also hides the stars display and the ad banner.
        SceneMain.Instance.TheStarsBehaviour.Hide();
        SceneMain.Instance.TransformPanelNorvitiaAdBanner.gameObject.SetActive( false );
    }

    public void ButtonRecommended()
    {
    }

    public void ButtonShare()
    {
        SceneMain.Instance.TheNorvitiaImagePicker.SharePuzzle();
    }

    public void ButtonSave()
    {
        SceneMain.Instance.TheNorvitiaImagePicker.SavePuzzle();
    }

    public void ButtonPuzzles()
    {
        // Hands the finished puzzle's group to the pack browser so the list reopens on that group.
        SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup =
            SceneMain.Instance.ThePuzzle.CurrentPackDataGroup;

        if ( SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup != null &&
             SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup.GroupType ==
                 PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO )
        {
            // For a custom-photo group, the custom item's texture is flagged as already
            // downloaded.
            SceneMain.Instance.ThePacksBehaviour.CustomPackDataItem.DownloadedTexture = true;
        }

        // The premium daily group is not reopened: the group, item and scroll position are cleared
        // so the browser starts from its top level.
        if ( SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup ==
             SceneMain.Instance.ThePacksBehaviour.PremiumDailyPackDataGroup )
        {
            SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = null;
            SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = null;
            SceneMain.Instance.ThePacksBehaviour.lastScrollPosition = 0f;
        }

        // The game menu bar is activated only when it is not already showing, so a visible menu is
        // left as it is.
        if ( SceneMain.Instance.TheGameMenuBehaviour.PanelState != PANEL_STATE.SHOWING )
        {
            SceneMain.Instance.TheGameMenuBehaviour.Activate( 0.01f );
        }

        SceneMain.Instance.ThePacksBehaviour.Activate();
    }

    public void ButtonNext()
    {
        // While the finish fade tween still exists, the tap is ignored and no new puzzle load
        // starts.
        if ( SceneMain.Instance.ThePuzzle.TweenFinishedFade != null )
        {
            return;
        }

        int nextIndex = -1;
        List<PackDataBase> list = null;

        PackDataGroup theGroup = SceneMain.Instance.ThePuzzle.CurrentPackDataGroup;

        if ( theGroup != null )
        {
            // For a PROGRESS group, the sibling list is taken from the current item's own parent
            // group instead.
            if ( theGroup.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS &&
                 SceneMain.Instance.ThePuzzle.CurrentPackDataItem.Parent != null &&
                 SceneMain.Instance.ThePuzzle.CurrentPackDataItem.Parent is PackDataGroup )
            {
                theGroup = SceneMain.Instance.ThePuzzle.CurrentPackDataItem.Parent as PackDataGroup;
            }

            list = theGroup.ListChildren;
            // The next puzzle is list[nextIndex + 1]. For example, an item at index 3 of 10 loads
            // index 4, and an item at index 9 is last, so nextIndex becomes -1. An item missing
            // from the list also gives -1.
            nextIndex = list.IndexOf( SceneMain.Instance.ThePuzzle.CurrentPackDataItem );

            if ( nextIndex == ( list.Count - 1 ) )
            {
                //Last puzzle
                nextIndex = -1;
            }

            // Groups other than "free" that are not bought, or are revoked, never advance, and the
            // player goes back to the pack list.
            if ( theGroup.PackGroup != "free" )
            {
                if ( !theGroup.IsBought || theGroup.IsRevoked )
                {
                    nextIndex = -1;
                }
            }
        }

        if ( nextIndex == -1 )
        {
            ButtonPuzzles();
            return;
        }

        SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = theGroup;
        // The following child becomes the selected item. The as cast yields null when that child
        // is not a PackDataItem.
        SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = list[nextIndex + 1] as PackDataItem;

        // Applies the puzzle options, requests the item's main texture, then starts loading the
        // game.
        SceneMain.Instance.ThePacksBehaviour.SetPuzzleOptions();
        SceneMain.Instance.ThePacksBehaviour.DownloadTextureMain();
        SceneMain.Instance.ThePacksBehaviour.StartLoadingGame( false );
    }

    public void Show(
        bool[] newStars,
        bool setIsTutorialPuzzle,
        int puzzleTime )
    {
        bool isCustom = SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem == null;

        // All three stars start hidden, and only the ones flagged in newStars are revealed later
        // by ProcessStar.
        StarCompleted1.gameObject.SetActive( false );
        StarCompleted2.gameObject.SetActive( false );
        StarCompleted3.gameObject.SetActive( false );

        if ( !isCustom && SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem != null )
        {
            sharePuzzleFile =
                PackDownloadManager.GetCachedPath(
                    SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem.GetDownloadUrl( false, false ) );
        }

        GoRecommended.SetActive( false );

        isTutorialPuzzle = setIsTutorialPuzzle;

        // The bar's first showing after the tutorial resets the next puzzle to size 5 without
        // rotation, so the player's first real puzzle starts easy.
        if ( isTutorialPuzzle )
        {
            Globals.options.LastUsedPuzzleSize = 5;
            Globals.options.LastUsedRotation = false;
            SceneMain.Instance.ThePacksBehaviour.SetPuzzleOptions();
        }

        if ( Globals.options.ShowTime )
        {
            // Minutes and seconds with two digits each. For example, 125 seconds gives " 02:05"
            // after the TIME text, and 6000 seconds gives " 100:00".
            LabelTime.text = Globals.textManager.GetText( "TIME" ) + string.Format(
                                 " {0:00}:{1:00}",
                                 puzzleTime / 60,
                                 puzzleTime % 60 );
        }
        else
        {
            LabelTime.text = "";
        }

        // Commit is needed for the tk2d text mesh to show the changed text.
        LabelTime.Commit();

        ListStars.Clear();

        // newStars needs at least three entries, and the stars are queued in order 1, 2, 3.
        if ( newStars[0] )
        {
            ListStars.Add( StarCompleted1 );
        }

        if ( newStars[1] )
        {
            ListStars.Add( StarCompleted2 );
        }

        if ( newStars[2] )
        {
            ListStars.Add( StarCompleted3 );
        }

        // The delayed call is looked up by name, so renaming ProcessStar silently stops the star
        // animation.
        Invoke( "ProcessStar", 1f );

        // Activate is called only when the panel is inactive, so showing an active bar again just
        // refreshes its content.
        if ( !IsActive )
        {
            Activate();
        }
    }

    public void ProcessStar()
    {
        if ( ListStars.Count > 0 )
        {
            // Each star starts fully transparent at 2.5 times its size. Over 0.5 seconds it
            // shrinks to 1 with an ease-in-expo curve while its colour tweens to opaque white.
            ListStars[0].color = new Color( 1f, 1f, 1f, 0f );
            ListStars[0].transform.localScale = new Vector3( 2.5f, 2.5f, 2.5f );
            ListStars[0].gameObject.SetActive( true );


            // Then chains the next star: every completed scale tween calls ProcessStar again until
            // the queue is empty.
            TweenSXYZ.Add( ListStars[0].gameObject, 0.5f, new Vector3( 1f, 1f, 1f ) )
                     .EaseInExpo()
                     .Then( TweenComplete );

            TweenTKSpriteCA.Add( ListStars[0].gameObject, 0.5f, Color.white );

            // The matching glow is turned on 0.35 seconds into the 0.5-second tween, before the
            // star lands.
            if ( ListStars[0] == StarCompleted1 )
            {
                Invoke( "ShowGlow1", 0.35f );
            }

            if ( ListStars[0] == StarCompleted2 )
            {
                Invoke( "ShowGlow2", 0.35f );
            }

            if ( ListStars[0] == StarCompleted3 )
            {
                Invoke( "ShowGlow3", 0.35f );
            }

            // The star is removed only after its tweens start. With an empty queue, ProcessStar
            // does nothing and the chain ends.
            ListStars.RemoveAt( 0 );
        }
    }

    public void TweenComplete()
    {
        ProcessStar();
        // The sound plays once per finished star, right after the next star, if any, has started.
        SceneMain.Instance.PlaySoundClip( SceneMain.Instance.TheSoundCore.SoundGotStar );
    }

    public void ShowGlow1()
    {
        GoParticleGlow1.SetActive( true );
    }

    public void ShowGlow2()
    {
        GoParticleGlow2.SetActive( true );
    }

    public void ShowGlow3()
    {
        GoParticleGlow3.SetActive( true );
    }
}
