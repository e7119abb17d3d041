using UnityEngine;

/// <summary>
/// Shows a list's scrollbar for a while and then fades it out, and shows it again while the list
/// scrolls. The faded sprites are the ones under Scrollbar, at their own alpha when fully shown.
/// </summary>
public class ScrollHelperBehavior : MonoBehaviour
{
    public const float FADE_TIME = 0.5f;

    public tk2dUIScrollbar Scrollbar;

    private tk2dBaseSprite[] sprites = null;
    private float[] spriteAlphas = null;
    private float showTimeLeft = 0f;
    private float alpha = 1f;
    private float lastValue = -1f;

    /// <summary>
    /// Shows the scrollbar at once and keeps it for showTime seconds before it fades out.
    /// </summary>
    public void FadeInScrollbar(float showTime)
    {
        showTimeLeft = showTime;
        if (Scrollbar != null)
        {
            lastValue = Scrollbar.Value;
        }
        SetAlpha(1f);
    }

    private void Update()
    {
        if (Scrollbar == null)
        {
            return;
        }

        // Scrolling keeps the bar up for at least one fade length.
        if (Scrollbar.Value != lastValue)
        {
            lastValue = Scrollbar.Value;
            showTimeLeft = Mathf.Max(showTimeLeft, FADE_TIME);
        }

        if (showTimeLeft > 0f)
        {
            showTimeLeft -= Time.deltaTime;
            SetAlpha(1f);
        }
        else if (alpha > 0f)
        {
            SetAlpha(Mathf.Max(0f, alpha - Time.deltaTime / FADE_TIME));
        }
    }

    private void SetAlpha(float newAlpha)
    {
        alpha = newAlpha;
        if (Scrollbar == null)
        {
            return;
        }
        if (sprites == null)
        {
            sprites = Scrollbar.GetComponentsInChildren<tk2dBaseSprite>(true);
            spriteAlphas = new float[sprites.Length];
            for (int i = 0; i < sprites.Length; i++)
            {
                spriteAlphas[i] = sprites[i].color.a;
            }
        }
        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i] != null)
            {
                Color c = sprites[i].color;
                c.a = spriteAlphas[i] * alpha;
                sprites[i].color = c;
            }
        }
    }
}
