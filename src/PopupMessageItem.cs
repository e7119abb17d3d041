/*
 * Holds one queued popup: its text, icon sprite name, whether the icon spins, whether it waits for
 * the next message, an optional goal whose stars are awarded, and its display seconds.
 */
using UnityEngine;

public class PopupMessageItem{
	public string Message;
	public string Icon;
	public bool RotateIcon;
	public bool WaitUntilNextMessage;
	public Goal TheGoal;
	public float TimeShow;
	
	public PopupMessageItem(string theMessage, string theIcon, bool theRotateIcon, bool theWaitUntilNextMessage, Goal theGoal, float theTimeShow){
		Message = theMessage;
		Icon = theIcon;
		RotateIcon = theRotateIcon;
		WaitUntilNextMessage = theWaitUntilNextMessage;
		TheGoal = theGoal;
		TimeShow = theTimeShow;
	}
}
