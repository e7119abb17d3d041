/*
 * Slides the progress popup panel from the hidden top position to the centre over one second, and
 * back up on Hide. The panel is deactivated only after the hide tween finishes.
 */
using UnityEngine;

public class PopupProgressBehaviour : NorvitiaMonoBehaviour{
	public tk2dTextMesh LabelMessage;
	public tk2dUIScrollbar Scrollbar;

	public void Show(){
		Vector3 position = new Vector3(0, 0, SceneMain.Instance.TransformPanelPopupProgress.localPosition.z);
		// Snapping to the hidden position first makes every Show start from the top.
		trans.SetWithCurrentZ(SceneMain.POSITION_TOP_SMALL_PANEL_HIDE);
	
		SceneMain.Instance.TransformPanelPopupProgress.gameObject.SetActive(true);
		KxTween.Sine.EaseOutSine(KxTween.TweenXYZ.Add(SceneMain.Instance.TransformPanelPopupProgress.gameObject, 1f, position));
	}
	
	public void Hide(){
		Vector3 positionHide = SceneMain.POSITION_TOP_SMALL_PANEL_HIDE;
		// The panel's own z is kept, so only x and y move during the hide.
		positionHide.z = SceneMain.Instance.TransformPanelPopupProgress.localPosition.z;
		KxTween.Sine.EaseOutSine(KxTween.TweenXYZ.Add(SceneMain.Instance.TransformPanelPopupProgress.gameObject, 1f, positionHide))
		.Then(OnCompleteHide);
	}
	
	private void OnCompleteHide(){
		SceneMain.Instance.TransformPanelPopupProgress.gameObject.SetActive(false);
	}
}
