// Stand-in for 2D Toolkit's tk2dUIToggleControl: a checkbox flipped by clicks on its tk2dUIItem; for clicks,
// messages sendMessageTarget.
using UnityEngine;

public class tk2dUIToggleControl : MonoBehaviour
{
	public tk2dUIItem uiItem;
	public GameObject sendMessageTarget;
	public string SendMessageOnToggleMethodName = "";

	[SerializeField] private bool isOn;

	public bool IsOn
	{
		get { return isOn; }
		set { isOn = value; }
	}

	private void OnEnable()
	{
		if (uiItem == null) uiItem = GetComponent<tk2dUIItem>();
		if (uiItem != null) uiItem.OnClick += Clicked;
	}

	private void OnDisable()
	{
		if (uiItem != null) uiItem.OnClick -= Clicked;
	}

	private void Clicked()
	{
		IsOn = !isOn;
		if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnToggleMethodName))
			sendMessageTarget.SendMessage(SendMessageOnToggleMethodName, this, SendMessageOptions.RequireReceiver);
	}
}
