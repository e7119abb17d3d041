/*
 * Spins a progress sprite one full turn per second in the chosen direction, using a coroutine that
 * runs until StopProgress. It can snap the sprite back to upright when it stops, and
 * DisableIndicator hides it.
 */
using UnityEngine;
using System.Collections;

public class ProgressButton : NorvitiaMonoBehaviour{
	public Transform transProgressSprite;
	private bool doSnapOnFinish = false;
	
	public enum pDirection{
		Right = 0,
		Left = 1
	}
	public pDirection rotateDirection;
	private bool isRotatingBackValue;
	public bool isRotating{
		get{return isRotatingBackValue;}
		private set{isRotatingBackValue = value;}
	}
	
	public void StartProgress(bool snapOnFinish = false){
		// Calls made while already rotating are ignored, so the first call's snapOnFinish applies.
		// Stopping and restarting the coroutine by name keeps only one running.
		if(!isRotating){
			doSnapOnFinish = snapOnFinish;
			transProgressSprite.gameObject.SetActive(true);
			isRotating = true;
			StopCoroutine("Rotate");
			StartCoroutine("Rotate");
		}
	}
	
	public void StopProgress(){
		// Rotation ends on the coroutine's next frame, and the sprite stays visible until
		// DisableIndicator.
		isRotating = false;
	}
	
	private IEnumerator Rotate(){
		while (isRotating){
			transProgressSprite.Rotate(((rotateDirection == pDirection.Right) ? -Vector3.forward : Vector3.forward)  * 360f * Time.deltaTime);
			yield return null;
		}
		if (doSnapOnFinish){
			transProgressSprite.localRotation = Quaternion.identity;
			doSnapOnFinish = false;
		}
	}
	
	
	public void DisableIndicator(){
		transProgressSprite.gameObject.SetActive(false);
	}
}
