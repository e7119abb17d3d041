using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays KxTweenItems on one GameObject one after another, then calls the completion callback.
/// Play starts again from the first item, so the callback may call Play to loop.
/// </summary>
public class KxTweenSequence
{
    public GameObject TheGameObject;
    public KxTween.Callback OnComplete;
    public List<KxTweenItem> ListItems = new List<KxTweenItem>();
    public KxTweenItem currentKxTweenItem = null;
    public KxTween.Tween currentTween = null;
    private int currentIndex = -1;
    private bool isDestroyed = false;

    public KxTweenSequence(GameObject theGameObject, KxTween.Callback theOnComplete)
    {
        TheGameObject = theGameObject;
        OnComplete = theOnComplete;
    }

    public void Add(float duration, KxTweenItem.KXTWEENITEM_TYPE type, Vector3 position, Color color, float wait, KxTween.Easing ease, KxTween.Callback onComplete = null)
    {
        ListItems.Add(new KxTweenItem(duration, type, position, color, wait, ease, onComplete));
    }

    public void Play()
    {
        StopCurrentTween();
        currentIndex = -1;
        PlayNext();
    }

    /// <summary>
    /// Ends the current item now and goes on with the next; this is how a WAIT item is released.
    /// </summary>
    public void TweenComplete()
    {
        if (currentKxTweenItem == null || isDestroyed)
        {
            return;
        }
        StopCurrentTween();
        KxTweenItem finished = currentKxTweenItem;
        if (finished.onComplete != null)
        {
            finished.onComplete();
        }
        // The item's callback may have replayed or destroyed the sequence.
        if (currentKxTweenItem == finished && !isDestroyed)
        {
            PlayNext();
        }
    }

    /// <summary>
    /// Stops the sequence for good, without calling any callback.
    /// </summary>
    public void Destroy()
    {
        isDestroyed = true;
        StopCurrentTween();
        currentKxTweenItem = null;
    }

    private void PlayNext()
    {
        if (isDestroyed)
        {
            return;
        }
        currentIndex++;
        if (currentIndex >= ListItems.Count || TheGameObject == null)
        {
            currentKxTweenItem = null;
            if (OnComplete != null && TheGameObject != null)
            {
                OnComplete();
            }
            return;
        }
        KxTweenItem item = ListItems[currentIndex];
        currentKxTweenItem = item;
        switch (item.tweenItemType)
        {
            case KxTweenItem.KXTWEENITEM_TYPE.POSITION:
                currentTween = KxTween.TweenXYZ.Add(TheGameObject, item.duration, item.position);
                break;
            case KxTweenItem.KXTWEENITEM_TYPE.TEXTCOLOR:
                currentTween = KxTween.TweenTKTextCA.Add(TheGameObject, item.duration, item.color);
                break;
            default:
                // WAIT: held until TweenComplete is called.
                return;
        }
        currentTween.Ease = (item.ease != null) ? item.ease : KxTween.Linear.EaseNone;
        currentTween.Delay(item.wait).Then(TweenComplete);
    }

    private void StopCurrentTween()
    {
        if (currentTween != null)
        {
            currentTween.Stop();
            currentTween = null;
        }
    }
}
