/*
 * Pack tile for a single puzzle; only vertical movement can cancel its click. Its delete,
 * delete-puzzle and rotate buttons act only when ThePackDataBase is a PackDataItem. Both delete
 * buttons first show a yes/no message box whose reply callback does the work. Each finished action
 * resets the scroll position and rebuilds the current group's list.
 */
using UnityEngine;

public class PackItem : PackBase
{
    public tk2dSprite SpriteStars;
    public tk2dTextMesh TextProgress;
    public tk2dTextMesh TextProgressShadow;
    public tk2dTextMesh LabelHeader;
    public GameObject GoButtonDelete;
    public GameObject GoButtonDeletePuzzle;
    public GameObject GoButtonRotatePuzzle;

    public override PackBase.BASE_TYPE GetBaseType()
    {
        return BASE_TYPE.ITEM;
    }

    public override bool GetCheckX()
    {
        return false;
    }

    public override bool GetCheckY()
    {
        return true;
    }

    /// <summary>
    /// Clears saved progress only, and only after the player confirms.
    /// </summary>
    public void ButtonDelete()
    {
        SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("message delete progress", ""), Globals.textManager.GetText("yes", ""), Globals.textManager.GetText("no", ""), "", MessageBoxDeleteProgressReply, false);
    }

    /// <summary>
    /// Rotates at once with no confirmation; nothing happens without an image picker.
    /// </summary>
    public void ButtonRotatePuzzle()
    {
        if (ThePackDataBase != null)
        {
            PackDataItem pdi = ThePackDataBase as PackDataItem;
            if (pdi != null)
            {
                if (SceneMain.Instance.TheNorvitiaImagePicker != null)
                {
                    SceneMain.Instance.TheNorvitiaImagePicker.RotateImage(pdi);
                    UpdateScreen();
                }
            }
        }
    }

    public void ButtonDeletePuzzle()
    {
        SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("MESSAGE DELETE PUZZLE", ""), Globals.textManager.GetText("yes", ""), Globals.textManager.GetText("no", ""), "", MessageBoxDeleteCustomReply, false);
    }

    /// <summary>
    /// Only a CONFIRM reply acts; any other result leaves the puzzle as it is.
    /// </summary>
    public void MessageBoxDeleteCustomReply(MessageBoxBehaviour.MSGBOX_RESULT result)
    {
        if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
        {
            DeletePuzzle();
            UpdateScreen();
        }
    }

    public void MessageBoxDeleteProgressReply(MessageBoxBehaviour.MSGBOX_RESULT result)
    {
        if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
        {
            DeleteItem();
            UpdateScreen();
        }
    }

    private void DeleteItem()
    {
        if (ThePackDataBase != null)
        {
            PackDataItem pdi = ThePackDataBase as PackDataItem;
            if (pdi != null)
            {
                SceneMain.Instance.ThePacksBehaviour.ClearPackDataItemSaveProgress(pdi.ID);
            }
        }
    }

    /// <summary>
    /// Clears saved progress through the packs behaviour, then the puzzle, its save and the puzzle
    /// itself, in that order.
    /// </summary>
    private void DeletePuzzle()
    {
        if (ThePackDataBase != null)
        {
            PackDataItem pdi = ThePackDataBase as PackDataItem;
            if (pdi != null)
            {
                SceneMain.Instance.ThePacksBehaviour.ClearPackDataItemSaveProgress(pdi.ID);
                pdi.ClearPuzzle();
                pdi.ClearSave();
                pdi.DeletePuzzle();
            }
        }
    }

    /// <summary>
    /// Resets the scroll position before the list for the current group is rebuilt.
    /// </summary>
    private void UpdateScreen()
    {
        SceneMain.Instance.ThePacksBehaviour.lastScrollPosition = 0f;
        SceneMain.Instance.ThePacksBehaviour.ShowList(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup);
    }
}
