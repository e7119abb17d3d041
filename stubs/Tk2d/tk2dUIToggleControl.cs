// Stand-in for 2D Toolkit's tk2dUIToggleControl: a checkbox flipped by clicks on its tk2dUIItem; shows its
// on or off object, raises OnToggle on every change and, for clicks, messages sendMessageTarget.
using System;
using UnityEngine;

public class tk2dUIToggleControl : MonoBehaviour
{
	public tk2dUIItem uiItem;
	public GameObject onStateGO;
	public GameObject offStateGO;
	public GameObject sendMessageTarget;
	public string SendMessageOnToggleMethodName = "";
	public event Action<tk2dUIToggleControl> OnToggle;

	[SerializeField] private bool isOn;

	public bool IsOn
	{
		get { return isOn; }
		set
		{
			if (isOn == value) return;
			isOn = value;
			ShowState();
			if (OnToggle != null) OnToggle(this);
		}
	}

	private void OnEnable()
	{
		if (uiItem == null) uiItem = GetComponent<tk2dUIItem>();
		if (uiItem != null) uiItem.OnClick += Clicked;
		ShowState();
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

	private void ShowState()
	{
		if (onStateGO != null) onStateGO.SetActive(isOn);
		if (offStateGO != null) offStateGO.SetActive(!isOn);
	}
}
