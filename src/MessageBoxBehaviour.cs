using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The message box over every panel: OK, yes/no, text entry and rating boxes. The answer goes to
/// the callback, CONFIRM for the first button and CANCEL for the others; a callback that sets
/// CancelClose keeps the box open, and one that shows another box leaves that box showing. A box
/// asked for with showAtOnce false waits until the box now showing has closed, so notices from the
/// feed or the rate question do not replace a question the player has not answered yet.
/// </summary>
public class MessageBoxBehaviour : NorvitiaPanel
{
	public enum MSGBOX_TYPE
	{
		OK,
		YES_NO,
		TEXT,
		RATE
	}

	public enum MSGBOX_RESULT
	{
		CONFIRM,
		CANCEL
	}

	public delegate void MessageBoxCallback(MSGBOX_RESULT result);

	/// <summary>
	/// One box as Show was asked for it.
	/// </summary>
	public class MessageBoxItem
	{
		public MSGBOX_TYPE Type;
		public string Message;
		public string Button1;
		public string Button2;
		public string Button3;
		public MessageBoxCallback Callback;
		public bool ShowAtOnce;
	}

	public MessageBoxItem CurrentItem = null;
	public List<MessageBoxItem> ListQueuedItems = new List<MessageBoxItem>();
	public Keytk2dUITextInput TextInput;
	public bool CancelClose = false;

	public tk2dTextMesh LabelMessage;
	public GameObject GoButton1;
	public GameObject GoButton2;
	public GameObject GoButton3;
	public tk2dTextMesh LabelButton1;
	public tk2dTextMesh LabelButton2;
	public tk2dTextMesh LabelButton3;

	/// <summary>
	/// The box is not one of the three panel slots: it shows over them and leaves the current panels
	/// as they are, so it never goes through NorvitiaPanel.Show.
	/// </summary>
	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMessageBox;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}

	public void Show(MSGBOX_TYPE type, string message, string button1, string button2 = "", string button3 = "", MessageBoxCallback callback = null, bool showAtOnce = true)
	{
		MessageBoxItem item = new MessageBoxItem();
		item.Type = type;
		item.Message = message;
		item.Button1 = button1;
		item.Button2 = button2;
		item.Button3 = button3;
		item.Callback = callback;
		item.ShowAtOnce = showAtOnce;

		if (CurrentItem != null && !showAtOnce)
		{
			ListQueuedItems.Add(item);
			return;
		}

		ShowItem(item);
	}

	private void ShowItem(MessageBoxItem item)
	{
		CurrentItem = item;
		CancelClose = false;

		if (item.Type == MSGBOX_TYPE.RATE)
		{
			// The rate question has no text of its own in the language files.
			item.Message = "Do you enjoy the puzzles? Please take a moment to rate the game.";
			item.Button1 = "Rate now";
			item.Button2 = "Later";
			item.Button3 = "Never";
		}
		else if (string.IsNullOrEmpty(item.Button1))
		{
			item.Button1 = Globals.textManager.GetText("OK", "");
		}

		SetLabel(LabelMessage, item.Message);
		SetButton(GoButton1, LabelButton1, item.Button1);
		SetButton(GoButton2, LabelButton2, (item.Type == MSGBOX_TYPE.OK) ? "" : item.Button2);
		SetButton(GoButton3, LabelButton3, (item.Type == MSGBOX_TYPE.RATE) ? item.Button3 : "");

		TextInput.gameObject.SetActive(item.Type == MSGBOX_TYPE.TEXT);
		if (item.Type == MSGBOX_TYPE.TEXT)
		{
			TextInput.isKey = true;
			TextInput.Text = "";
			TextInput.SetFocus();
		}

		GetPanelTransform().gameObject.SetActive(true);
		GetPanelTransform().SetWithCurrentZ(SceneMain.POSITION_MAIN_PANEL_SHOW);
		PanelState = PANEL_STATE.SHOWING;
		IsActive = true;
	}

	private void SetLabel(tk2dTextMesh label, string text)
	{
		label.text = text;
		label.maxChars = text.Length;
		label.Commit();
	}

	private void SetButton(GameObject goButton, tk2dTextMesh label, string text)
	{
		bool hasButton = !string.IsNullOrEmpty(text);
		goButton.SetActive(hasButton);
		label.gameObject.SetActive(hasButton);
		SetLabel(label, hasButton ? text : "");
	}

	/// <summary>
	/// Answers the box. The callback reads TextInput before the box closes, and may keep it open
	/// (CancelClose) or show the next one.
	/// </summary>
	private void Close(MSGBOX_RESULT result, bool answer)
	{
		MessageBoxItem item = CurrentItem;
		if (item == null)
		{
			return;
		}

		CancelClose = false;
		if (answer && item.Callback != null)
		{
			item.Callback(result);
		}

		if (CancelClose)
		{
			CancelClose = false;
			return;
		}

		if (CurrentItem != item)
		{
			return;
		}

		CurrentItem = null;
		if (TextInput.IsFocus)
		{
			TextInput.SetFocus(false);
		}
		GetPanelTransform().gameObject.SetActive(false);
		PanelState = PANEL_STATE.HIDING;
		IsActive = false;

		if (ListQueuedItems.Count > 0)
		{
			MessageBoxItem next = ListQueuedItems[0];
			ListQueuedItems.RemoveAt(0);
			ShowItem(next);
		}
	}

	/// <summary>
	/// OK, Yes, Continue, Rate now.
	/// </summary>
	public void Button1()
	{
		if (CurrentItem != null && CurrentItem.Type == MSGBOX_TYPE.RATE)
		{
			Globals.options.DidRate = true;
			Globals.options.RateShow = false;
			Application.OpenURL(NorvitiaNetwork.Instance.GetUrlRateReview());
		}
		Close(MSGBOX_RESULT.CONFIRM, true);
	}

	/// <summary>
	/// No, Cancel, Start new, Later.
	/// </summary>
	public void Button2()
	{
		if (CurrentItem != null && CurrentItem.Type == MSGBOX_TYPE.RATE)
		{
			Globals.options.RateAskCount = 0;
		}
		Close(MSGBOX_RESULT.CANCEL, true);
	}

	/// <summary>
	/// Never (the rate box's third button).
	/// </summary>
	public void Button3()
	{
		if (CurrentItem != null && CurrentItem.Type == MSGBOX_TYPE.RATE)
		{
			Globals.options.RateShow = false;
		}
		Close(MSGBOX_RESULT.CANCEL, true);
	}

	/// <summary>
	/// Escape: an OK box is answered with its only button and the rate box with Later. A question
	/// is closed unanswered, as its second answer can act too ("start new" drops the progress).
	/// </summary>
	public void ButtonBack()
	{
		if (CurrentItem == null)
		{
			return;
		}

		if (CurrentItem.Type == MSGBOX_TYPE.OK)
		{
			Button1();
		}
		else if (CurrentItem.Type == MSGBOX_TYPE.RATE)
		{
			Button2();
		}
		else
		{
			Close(MSGBOX_RESULT.CANCEL, false);
		}
	}
}
