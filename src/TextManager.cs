/*
 * Loads a localized text table from a Resources TextAsset or, optionally, from a cached download,
 * parses it into entries keyed by ID, and serves lookups. Refresh reloads the current language and
 * then calls Globals.UpdateAllLocalizedText. GetText and ReplaceOnAll need a prior ReadFile to
 * have built the dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TextManager
{
	public const string NEWLINE = "\r\n";

    Dictionary<string, TextCoreItem> textList;

    public void Refresh()
    {
		this.ReadFile(Globals.GetLanguageString(), false);
        Globals.UpdateAllLocalizedText();
    }

    public void ReadFile(string file, bool tryCache)
    {
        string[] textfileLines = null;

		string[] fileLines = Resources.Load<TextAsset>("text/" + file).text.Split(new string[] { NEWLINE }, StringSplitOptions.None);
		
		if (tryCache)
		{
			string saveFilePath = PackDownloadManager.GetCachedPath("text/" + file + ".txt");
	
			try
			{
				if (File.Exists(saveFilePath))
				{
					textfileLines = File.ReadAllLines(saveFilePath);

					// A cached file is used only when it has at least 20000 lines and no fewer
					// lines than the bundled asset. Otherwise the bundled lines are used.
					if (textfileLines != null && textfileLines.Length < 20000)
					{
						textfileLines = null;
					}

					if (textfileLines != null && fileLines != null && fileLines.Length > textfileLines.Length)
					{
						textfileLines = null;
					}
				}
			}
			catch (Exception) {}
		}

		if(textfileLines == null)
		{
			textfileLines = fileLines;
		}

        string str = "";
        TextCoreItem item;
        int i = 0;
        // upper is the last index, and the outer loop runs while i < upper. A header on the very
        // last line, with nothing after it, is therefore not read.
        int upper = textfileLines.GetUpperBound(0);

		this.textList = new Dictionary<string, TextCoreItem>(textfileLines.Length / 2 + 10);
		
        while (i < upper)
        {
            item = new TextCoreItem();
            str = textfileLines[i];
            // Header lines take the form [id]. The first and last characters are dropped and the
            // rest is upper-cased, so "[Menu]" gives "MENU".
            item.ID = str.Substring(1, str.Length - 2).ToUpper();
            i++;
            str = textfileLines[i];
			
            // Body lines are joined with CRLF until the next line that starts with '['. Running
            // past the end of the lines clears str and leaves the loop.
            while (str.StartsWith("[") == false)
            {
                if (item.text != "")
                {
                    item.text += TextManager.NEWLINE;
                }

                item.text += str;
                i++;
				
                if (i > upper)
                {
                    str = "";

                    break;
                }

                str = textfileLines[i];
            }

            while (item.text.EndsWith("\r") || item.text.EndsWith("\n"))
            {
                item.text = item.text.Remove(item.text.Length - 1);
            }

            // Dictionary.Add throws if the same ID appears twice.
            this.textList.Add(item.ID, item);
        }
    }

    public string GetText(string ID, string requireLastCharacter = "")
    {
        TextCoreItem item = null;
		
		try
		{
        	// A missing ID throws KeyNotFoundException, which is logged here and results in an
        	// empty return.
        	item = this.textList[ID.ToUpper()];
        }
		catch
		{
			Globals.Log("Missing Text ID: " + ID);
        }

        if (item != null)
        {
            // Braces are rewritten as tk2d markup: "{" becomes "^c" and "}" is removed, so "a{b}c"
            // becomes "a^cbc".
            string text = item.text.Replace("{", "^c").Replace("}", "");

            if (requireLastCharacter != "")
            {
                if (text.EndsWith(requireLastCharacter) == false)
                {
                    text = text + requireLastCharacter;
                }
            }

            return text;
        }
        else
        {
            return "";
        }
    }
	
	/// <summary>
	/// Edits every loaded entry in place. A later ReadFile rebuilds the dictionary and discards
	/// these changes.
	/// </summary>
	public void ReplaceOnAll(string find, string replace)
	{
		foreach(KeyValuePair<string, TextCoreItem> pair in this.textList)
		{
			TextCoreItem textItem = pair.Value;
			
			if(textItem != null)
			{
				textItem.text = textItem.text.Replace(find, replace);
			}
		}
	}
}
