/*
 * Acts as a tile for choosing a piece set. At start it shows its selection sprite if it matches
 * the saved option and registers itself with the options screen. A click, or a release within half
 * a second, selects it if the pointer moved less than the scaled threshold, so drags are ignored.
 */
using UnityEngine;

public class PieceSetItem : MonoBehaviour{
	public int PieceSet = -1;
	public tk2dSlicedSprite SpriteSelected;
	public tk2dUIItem uiItem;
	
	public const float MOVE_LENGTH = 10f;
	private Vector3 downPosition = Vector3.zero;
	private float downTime = 0;
	
	private bool didClickThisFrame = false;
	
	private void Start(){
		bool isSelected = (Globals.options.PieceSet == PieceSet);
		if (isSelected){
			SceneMain.Instance.TheOptionsBehaviour.CurrentPieceSetItem = this;
		}
		SpriteSelected.gameObject.SetActive(isSelected);
	}

	private void OnEnable(){
		uiItem.OnDownUIItem += OnDown;
		uiItem.OnReleaseUIItem += OnRelease;
		uiItem.OnClickUIItem += OnClick;
	}
	
	private void OnDisable(){
		uiItem.OnDownUIItem -= OnDown;
		uiItem.OnReleaseUIItem -= OnRelease;
		uiItem.OnClickUIItem -= OnClick;
	}

	private void OnDown(tk2dUIItem theUIItem){
		didClickThisFrame = false;
		downPosition = Globals.GetMousePosition(0f);
		downTime = Time.time;
	}
	
	private void OnRelease(tk2dUIItem theUIItem){
		// A release within 0.5 s of the press counts as a click only if OnClick hasn't already run
		// since the press, so one tap never selects twice.
		if (!didClickThisFrame && Time.time - downTime < 0.5f){
			OnClick(theUIItem);
		}
	}

	private void OnClick(tk2dUIItem theUIItem){
		Vector3 vectorMovement = Globals.GetMousePosition(0f) - downPosition;
		// MOVE_LENGTH is scaled by camera pixel height over screen extents height. For example,
		// 1080 over 540 gives 2, so the movement must stay under 20 on each axis.
		float scale = ((float)SceneMain.Instance.CameraGame.pixelHeight / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height);
	
		if (Mathf.Abs(vectorMovement.x) < MOVE_LENGTH * scale
			&& Mathf.Abs(vectorMovement.y) < MOVE_LENGTH * scale){
			// Selection goes through only when no swipe list is active, or when the active one is
			// this piece-set scroll area.
			if (tk2dUIScrollableArea.ActiveSwipeList == null
			    || tk2dUIScrollableArea.ActiveSwipeList == SceneMain.Instance.TheOptionsBehaviour.ScrollableAreaPieceSet){
				SceneMain.Instance.TheOptionsBehaviour.SelectedPieceSet(this);
			}
		}
		
		didClickThisFrame = true;
	}
}
