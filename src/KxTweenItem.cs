using UnityEngine;

/// <summary>
/// One step of a KxTweenSequence: after waiting wait seconds it moves the sequence's GameObject to
/// position (local) or its label to color over duration. A WAIT step holds the sequence until
/// KxTweenSequence.TweenComplete is called.
/// </summary>
public class KxTweenItem
{
    public enum KXTWEENITEM_TYPE
    {
        POSITION,
        TEXTCOLOR,
        WAIT
    }

    public KXTWEENITEM_TYPE tweenItemType;
    public float duration;
    public Vector3 position;
    public Color color;
    public float wait;
    public KxTween.Easing ease;
    public KxTween.Callback onComplete;

    public KxTweenItem(float theDuration, KXTWEENITEM_TYPE theType, Vector3 thePosition, Color theColor, float theWait, KxTween.Easing theEase, KxTween.Callback theOnComplete)
    {
        duration = theDuration;
        tweenItemType = theType;
        position = thePosition;
        color = theColor;
        wait = theWait;
        ease = theEase;
        onComplete = theOnComplete;
    }
}
