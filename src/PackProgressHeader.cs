/*
 * Header for a pack progress list that toggles an edit mode and clears saved progress. The edit
 * flag lives on ThePacksBehaviour, and SetEditMode reads it to show or hide each item's delete
 * button and the delete-all button. Delete-all first asks for confirmation through a message box.
 * On confirm, it clears the progress of every PackDataItem child of the current group and then
 * redraws the list.
 */
using UnityEngine;

public class PackProgressHeader : NorvitiaMonoBehaviour
{
	public tk2dTextMesh LabelHeader;
	public tk2dTextMesh LabelButtonEdit;
	public tk2dTextMesh LabelInfo;
	public GameObject GoButtonDeleteAll;
	public void ButtonEdit()
	{
		// Flip the shared flag first, because SetEditMode reads it back rather than taking a
		// parameter.
		SceneMain.Instance.ThePacksBehaviour.progressEditMode = !SceneMain.Instance.ThePacksBehaviour.progressEditMode;
		SetEditMode();
	}
	public void SetEditMode()
	{
		bool isEdit = SceneMain.Instance.ThePacksBehaviour.progressEditMode;
		PackDataGroup dataGroup = SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup;
		if (dataGroup != null)
		{
			for (int i = 0; i < dataGroup.ListChildren.Count; i++)
			{
				if (dataGroup.ListChildren[i] != null && dataGroup.ListChildren[i].ThePackBase != null)
				{
					// Children whose ThePackBase is not a PackItem are skipped.
					PackItem item = dataGroup.ListChildren[i].ThePackBase as PackItem;
					if (item != null)
					{
						item.GoButtonDelete.SetActive(isEdit);
					}
				}
			}
		}
		LabelButtonEdit.text = Globals.textManager.GetText((isEdit?"DONE":"EDIT"));
		// Fitting maxChars to the translated text keeps the mesh from truncating it.
		LabelButtonEdit.maxChars = LabelButtonEdit.text.Length;
		LabelButtonEdit.Commit();
		GoButtonDeleteAll.SetActive(isEdit);
	}
	public void ButtonDeleteAll()
	{
		// The answer arrives later through the MessageBoxDeleteReply callback.
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO,Globals.textManager.GetText("message delete all progress"), Globals.textManager.GetText("yes"), Globals.textManager.GetText("no"),"",MessageBoxDeleteReply);
	}
	public void MessageBoxDeleteReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		// Any result other than CONFIRM leaves progress untouched.
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			DeleteAll();
			UpdateScreen();
		}
	}
	private void DeleteAll()
	{
		PackDataGroup dataGroup = SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup;
		if (dataGroup != null)
		{
			for (int i = 0; i < dataGroup.ListChildren.Count; i++)
			{
				if (dataGroup.ListChildren[i] != null)
				{
					// Only PackDataItem children have progress to clear; others are skipped.
					PackDataItem item = dataGroup.ListChildren[i] as PackDataItem;
					if (item != null)
					{
						SceneMain.Instance.ThePacksBehaviour.ClearPackDataItemSaveProgress(item.ID);
					}
				}
			}
		}
	}
	private void UpdateScreen()
	{
		// Rebuilding the current group's list makes the cleared progress visible.
		SceneMain.Instance.ThePacksBehaviour.ShowList(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup);
	}
}
