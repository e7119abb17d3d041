/*
 * Drives the in-game tutorial message overlay. StartTutorialPlayMessage shows the localized
 * "tutorial playing" text, fades the label, its shadow and the background in over half a second,
 * and hides the SceneMain menu buttons. FinishedTutorialPuzzle fades the same elements out, and
 * the completion callback on the shadow tween deactivates the message and clears IsActive.
 * CloseTutorial instead hides the message at once.
 */
using UnityEngine;
using KxTween;

public class Tutorial : MonoBehaviour
{
    public bool IsActive = false;

    public bool TutorialTouchMessage = false;
    public bool TutorialPlayMessage = false;
	
	public tk2dBaseSprite SpriteTutorialBackground;

	public GameObject GoTutorialMessage;

    public tk2dTextMesh LabelTutorialMessage;
    public tk2dTextMesh LabelTutorialMessageShadow;

    public void CloseTutorial()
    {
        // Acts only while the tutorial is active, and hides the message immediately without any
        // fade.
        if (IsActive)
        {
            IsActive = false;

            TutorialTouchMessage = false;
            TutorialPlayMessage = false;

			this.GoTutorialMessage.SetActive(false);
        }
    }

    public void StartTutorialPlayMessage()
    {
        IsActive = true;

		this.GoTutorialMessage.SetActive(true);

        this.LabelTutorialMessage.text = Globals.textManager.GetText("tutorial playing");
        this.LabelTutorialMessage.maxChars = this.LabelTutorialMessage.text.Length;
        
		this.LabelTutorialMessageShadow.text = this.LabelTutorialMessage.text;
        this.LabelTutorialMessageShadow.maxChars = this.LabelTutorialMessageShadow.text.Length;

        // Alpha is first set to zero so that the following tweens fade in from invisible.
        this.LabelTutorialMessage.colorCommit = new Color(1f, 1f, 1f, 0f);
        this.LabelTutorialMessageShadow.colorCommit = new Color(0f, 0f, 0f, 0f);

		TweenTKTextCA.Add(this.LabelTutorialMessage.gameObject, .5f, new Color(1f, 1f, 1f, 1f));
		TweenTKTextCA.Add(this.LabelTutorialMessageShadow.gameObject, .5f, new Color(0f, 0f, 0f, 1f));
		
		TweenTKSpriteCA.Add(this.SpriteTutorialBackground.gameObject, .5f, new Color(0f, 0f, 0f, .8f));

		SceneMain.Instance.GoButtonMenu.SetActive(false);
		SceneMain.Instance.GoButtonPuzzleMenu.SetActive(false);
		SceneMain.Instance.GoTutorialPuzzleMenu.SetActive(false);
    }

    public void FinishedTutorialPuzzle()
    {
        this.TutorialPlayMessage = false;

		TweenTKTextCA.Add(this.LabelTutorialMessage.gameObject, .5f, new Color(1f, 1f, 1f, 0f));
		// Only the shadow tween carries the callback. Since both text tweens last 0.5 seconds, it
		// runs when the fade-out ends.
		TweenTKTextCA.Add(this.LabelTutorialMessageShadow.gameObject, .5f, new Color(0f, 0f, 0f, 0f)).Then(new Callback(this.TweenCompletePlayFadeOut));
		
		TweenTKSpriteCA.Add(this.SpriteTutorialBackground.gameObject, .5f, new Color(0f, 0f, 0f, 0f));
    }

    public void TweenCompletePlayFadeOut()
    {
		this.GoTutorialMessage.SetActive(false);
        
        this.IsActive = false;
    }
}
