/*
 * Queues popup messages and shows them one at a time. When no tween sequence is running, Update
 * builds one for the first message: slide in, hold, slide out. When the sequence finishes, the
 * message is removed and the next one starts on a later frame. A message marked to wait holds
 * until another message is queued or the app pauses, and then ends half a second later. A goal's
 * stars are awarded when its message starts showing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupMessageBehaviour : NorvitiaMonoBehaviour{
	public List<PopupMessageItem> ListQueuedMessages = new List<PopupMessageItem>();
	public tk2dTextMesh LabelMessage;
	public tk2dBaseSprite SpriteIcon;
	public Transform TransformIcon;
	public bool rotateIcon = false;
	
	public KxTweenSequence tweenSequence;
	private bool didResetWaitNextMessage = false;
	
	private void OnApplicationPause(bool paused){
		if (paused){
			CheckWaitNextMessage();
		}
	}

	public void Show(string message, string spriteIcon, bool rotateIcon, bool waitUntilNextMessage, Goal goal, float timeShow = 3){
		SceneMain.Instance.TransformPanelPopupMessage.gameObject.SetActive(true);
		// The panel is activated at once, but the message is laid out and shown by Update on a
		// later frame.
		ListQueuedMessages.Add(new PopupMessageItem(message, spriteIcon, rotateIcon, waitUntilNextMessage, goal, timeShow));
	}

	private IEnumerator ThreadCompleteTween(){
		yield return new WaitForSeconds(0.5f);
		
		tweenSequence.TweenComplete();
	}

	private void Update(){
		if (ListQueuedMessages.Count == 0){return;}
		
		// A null sequence means nothing is showing, so the head of the queue starts now.
		if (tweenSequence == null){
			PopupMessageItem pmi = ListQueuedMessages[0];

			LabelMessage.text = pmi.Message;
			// maxChars is set to the text length so the text mesh can hold the whole message.
			LabelMessage.maxChars = LabelMessage.text.Length;
			LabelMessage.Commit();

			SpriteIcon.SetSprite(pmi.Icon);
			TransformIcon.localRotation = Quaternion.identity;
			rotateIcon = pmi.RotateIcon;

			Vector3 positionShow = new Vector3(0, 0, SceneMain.Instance.TransformPanelPopupMessage.localPosition.z);

			Vector3 positionHide = SceneMain.POSITION_TOP_SMALL_PANEL_HIDE;
			positionHide.z = SceneMain.Instance.TransformPanelPopupMessage.localPosition.z;
			// This object snaps to the hidden top position before the slide-in starts.
			trans.SetWithCurrentZ(SceneMain.POSITION_TOP_SMALL_PANEL_HIDE);

			tweenSequence = new KxTweenSequence(SceneMain.Instance.TransformPanelPopupMessage.gameObject, OnCompleteTweenSequence);
			tweenSequence.Add(1, KxTweenItem.KXTWEENITEM_TYPE.POSITION, new Vector3(0, 0, SceneMain.Instance.TransformPanelPopupMessage.localPosition.z), Color.white, 0,
			                  KxTween.Sine.EaseOut, null);
			// A wait step holds until CheckWaitNextMessage completes it. Otherwise the hold's two
			// numbers add up to TimeShow, for example 0.1 and 2.9 for the default 3.
			if (pmi.WaitUntilNextMessage){
				tweenSequence.Add(0, KxTweenItem.KXTWEENITEM_TYPE.WAIT, Vector3.zero, Color.white, 0, KxTween.Linear.EaseNone, null);
			}else{
				tweenSequence.Add(0.1f, KxTweenItem.KXTWEENITEM_TYPE.POSITION, positionShow, Color.white, pmi.TimeShow - 0.1f, KxTween.Linear.EaseNone, null);
			}
			tweenSequence.Add(1, KxTweenItem.KXTWEENITEM_TYPE.POSITION, positionHide, Color.white, 0, KxTween.Sine.EaseOut, null);
			tweenSequence.Play();
			
			if (pmi.TheGoal != null){
				SceneMain.Instance.TheStarsBehaviour.AddStars(pmi.TheGoal.StarReward);
			}
		}else if (ListQueuedMessages.Count != 1){
			CheckWaitNextMessage();
		}
		
		if (rotateIcon){
			if (TransformIcon != null){
				TransformIcon.Rotate(-Vector3.forward * 360.0f*Time.deltaTime);
			}
		}
	}

	private void CheckWaitNextMessage(){
		// The flag allows one completion coroutine per message. OnCompleteTweenSequence clears it
		// for the next message.
		if (!didResetWaitNextMessage && tweenSequence != null && tweenSequence.currentKxTweenItem != null &&
			tweenSequence.currentKxTweenItem.tweenItemType == KxTweenItem.KXTWEENITEM_TYPE.WAIT){
			didResetWaitNextMessage = true;
			StartCoroutine(ThreadCompleteTween());
		}
	}
	
	private void OnCompleteTweenSequence(){
		ListQueuedMessages.RemoveAt(0);
		tweenSequence = null;
		didResetWaitNextMessage = false;
		// Once the queue is empty, the panel is hidden and the score is reported.
		if (ListQueuedMessages.Count == 0){
			SceneMain.Instance.TransformPanelPopupMessage.gameObject.SetActive(false);
			KxGameSocial.Instance.ReportScore();
		}
	}
}
