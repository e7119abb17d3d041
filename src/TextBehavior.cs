/*
 * Registers each instance in a global list on Awake, then on Start looks up its TextID and writes
 * that localized string into the attached tk2dTextMesh.
 */
using UnityEngine;

public class TextBehavior : MonoBehaviour
{

	public string TextID = "";
	
	private tk2dTextMesh textMesh = null;

	void Awake ()
	{
		Globals.ListLocalizeText.Add(this);

		this.textMesh = base.GetComponent<tk2dTextMesh>();
	}
	
	void Start ()
	{
		this.SetLocalizedText();
	}
	
	public void SetLocalizedText()
	{
		string text = Globals.textManager.GetText(this.TextID);
		
		if(this.textMesh != null)
		{
			this.textMesh.text = text;
			// maxChars is sized to the new text so that the mesh holds every character of it.
			this.textMesh.maxChars = this.textMesh.text.Length;
			this.textMesh.Commit();
		}
	}
}
