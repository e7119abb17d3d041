// Stand-in for 2D Toolkit's tk2dUITextInput: a one-line text field shown in inputLabel, focused by
// SetFocus(); one field holds the focus. There is no keyboard: the host types into the
// focused field with SimulateTyping ('\b' deletes, '\n' ends editing).
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
	public tk2dTextMesh inputLabel;
	public GameObject cursor;
	public int maxCharacterLength = 30;
	public bool isSelected;

	[SerializeField] protected string text = "";

	/// The field with the focus, if any.
	public static tk2dUITextInput Focused { get; private set; }

	public bool IsFocus { get { return isSelected; } }

	public virtual string Text
	{
		get { return text; }
		set
		{
			if (text == value) return;
			text = value.Length > maxCharacterLength ? value.Substring(0, maxCharacterLength) : value;
			FormatTextForDisplay(text);
			if (isSelected) SetCursorPosition();
		}
	}

	private void OnDisable()
	{
		if (isSelected) SetFocus(false);
	}

	public void SetFocus()
	{
		SetFocus(true);
	}

	public void SetFocus(bool focus)
	{
		if (focus && Focused != null && Focused != this) Focused.SetFocus(false);
		isSelected = focus;
		if (focus) Focused = this;
		else if (Focused == this) Focused = null;
		if (cursor != null) cursor.SetActive(focus);
		if (focus) SetCursorPosition();
	}

	protected void FormatTextForDisplay(string modifiedText)
	{
		if (inputLabel == null) return;
		inputLabel.text = modifiedText;
		inputLabel.Commit();
	}

	/// Puts the cursor just after the label's text.
	public virtual void SetCursorPosition()
	{
		if (cursor == null || inputLabel == null) return;
		float width = inputLabel.GetEstimatedMeshBoundsForString(inputLabel.text).size.x;
		Vector3 p = cursor.transform.localPosition;
		cursor.transform.localPosition = new Vector3(inputLabel.transform.localPosition.x + width, p.y, p.z);
	}

	/// Types into the focused field as a keyboard would; returns false when no field has the focus.
	public static bool SimulateTyping(string keys)
	{
		tk2dUITextInput input = Focused;
		if (input == null || !input.isSelected) return false;
		string t = input.text;
		bool done = false;
		foreach (char c in keys)
		{
			if (c == '\b') { if (t.Length > 0) t = t.Substring(0, t.Length - 1); }
			else if (c == '\n' || c == '\r') { done = true; break; }
			else if (t.Length < input.maxCharacterLength) t += c;
		}
		if (t != input.text) input.Text = t;
		if (done) input.SetFocus(false);
		return true;
	}
}
