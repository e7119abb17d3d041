/*
 * Text input whose Text setter normalises entries before display. With isKey set, spaces are
 * stripped and letters upper-cased; all text is cut to maxCharacterLength. SetCursorPosition
 * places the cursor by the label's anchor.
 */
using UnityEngine;
using System;

public class Keytk2dUITextInput : tk2dUITextInput 
{
	public bool isKey = false;
	public bool isName = false;

	//Overriders
	public override string Text
	{
		get
		{
			return text;
		}
		set
		{
			// Assigning an unchanged value does nothing, including no cursor move.
			if (text != value)
			{
				text = value;
				if (isKey)
				{
					// For example, "ab cd" with a limit of 3 becomes "ABCD" and then "ABC".
					text = text.Replace (" ", "");

					text = text.ToUpper ();
					if (text.Length > maxCharacterLength)
						text = text.Substring (0, maxCharacterLength);

					FormatTextForDisplay (text);
				}
				else // names, and any other text
				{
					if (text.Length > maxCharacterLength)
						text = text.Substring (0, maxCharacterLength);

					FormatTextForDisplay (text);
				}



				if (isSelected)
				{
					SetCursorPosition();
				}
			}
		}
	}

	public override void SetCursorPosition ()
	{
		float offset = 1;
		float extraOffsetX = 0.002f;

		// The multiplier on the label's half-width: 2 puts the cursor a full width past a
		// left-anchored label's position, −2 a full width before a right-anchored one, and 1 at
		// the right edge of a centred one.
		if(inputLabel.anchor == TextAnchor.MiddleLeft || inputLabel.anchor == TextAnchor.LowerLeft || inputLabel.anchor == TextAnchor.UpperLeft)
		{
			offset = 2;
		}
		else if(inputLabel.anchor == TextAnchor.MiddleRight || inputLabel.anchor == TextAnchor.LowerRight || inputLabel.anchor == TextAnchor.UpperRight)
		{
			offset = -2;
			extraOffsetX = 0.012f;
		}



		cursor.transform.localPosition = new Vector3(inputLabel.transform.localPosition.x + (inputLabel.GetComponent<Renderer>().bounds.extents.x + extraOffsetX) * offset, cursor.transform.localPosition.y, cursor.transform.localPosition.z);
	}
}
