/*
 * Base component for a tappable pack tile that shows a preview texture loaded on demand. While
 * enabled it listens to its tk2d UI item's down, release and click events. A click is accepted
 * only if the pointer moved less than MOVE_LENGTH, scaled to screen pixels, on the axes the
 * subclass asks to check. A short press released without a click event is turned into one. Each
 * frame Update spins a waiting indicator and, while no texture is set and the packs behaviour
 * accepts the tile's position, asks it to load the preview, passing callbacks for failure and
 * progress. SetTexturePreview then applies the texture and lets subclasses react through
 * OnSetTexturePreview.
 */
using UnityEngine;

public abstract class PackBase : NorvitiaMonoBehaviour
{
    public enum BASE_TYPE
    {
        ITEM,
        GROUP,
        FEATURED_GROUP
    }

    /// <summary>
    /// Largest pointer movement, in screen-extent units, that still counts as a tap; OnClick
    /// multiplies it by pixels per extent unit before comparing.
    /// </summary>
    public const float MOVE_LENGTH = 20f;

    public GameObject GoDownload;
    public tk2dSlicedSprite SpriteDownloadProgress;
    public tk2dSlicedSprite SpriteDownloadBackground;
    public GameObject SpriteBlack;
    public GameObject SpriteBorder;
    public GameObject SpriteFailed;
    public MeshRenderer SpritePreview;
    public tk2dUIItem UiItem;
    public Transform TransformWaiting;
    public PackDataBase ThePackDataBase;
    public Texture2D TexturePreview;
    public Texture2D TextureFeatured;
    public bool hasSetMaterial;
    private float downTime;
    private Vector3 downPosition = Vector3.zero;
    /// <summary>
    /// Set by OnClick so that OnRelease does not raise a second click for the same press; cleared
    /// again on the next press.
    /// </summary>
    private bool didClickThisFrame = false;
    /// <summary>
    /// -1 means no progress is shown, so the first real percentage always differs and draws the
    /// bar.
    /// </summary>
    private float lastDownloadProgress = -1f;
    /// <summary>
    /// Besides driving the spinner, this blocks Update from asking for another preview load while
    /// it is true.
    /// </summary>
    private bool rotateWaiting;

    public abstract BASE_TYPE GetBaseType();

    /// <summary>
    /// Subclasses return true when horizontal movement between press and click should cancel the
    /// click; GetCheckY does the same for vertical movement.
    /// </summary>
    public abstract bool GetCheckX();

    public abstract bool GetCheckY();

    public virtual void OnSetTexturePreview()
    {
    }

    /// <summary>
    /// Handlers are added here and removed in OnDisable, so inactive tiles get no events and
    /// re-enabling does not subscribe twice.
    /// </summary>
    private void OnEnable()
    {
        UiItem.OnDownUIItem += OnDown;
        UiItem.OnReleaseUIItem += OnRelease;
        UiItem.OnClickUIItem += OnClick;
    }

    private void OnDisable()
    {
        UiItem.OnDownUIItem -= OnDown;
        UiItem.OnReleaseUIItem -= OnRelease;
        UiItem.OnClickUIItem -= OnClick;
    }

    private void OnDown(tk2dUIItem theUIItem)
    {
        didClickThisFrame = false;
        downPosition = Globals.GetMousePosition(0f);
        downTime = Time.time;
    }

    /// <summary>
    /// Fallback click: if no click event arrived since the press and the press lasted under 0.5 s,
    /// OnClick runs here. Example: down at 2.0 s, release at 2.3 s gives a click; release at 2.6 s
    /// gives none.
    /// </summary>
    private void OnRelease(tk2dUIItem theUIItem)
    {
        if (!didClickThisFrame)
        {
            if (Time.time - downTime < 0.5f)
            {
                OnClick(theUIItem);
            }
        }
    }

    private void OnClick(tk2dUIItem theUIItem)
    {
        Vector3 mouseDelta = Globals.GetMousePosition(0f) - downPosition;
        // Pixels per extent unit. Example: a 1080-pixel-high camera over extents 540 high gives 2,
        // so the threshold becomes 40 pixels.
        float scale = (float)SceneMain.Instance.CameraGame.pixelHeight / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height;
        // An axis the subclass does not check always passes, so only the checked axes can cancel
        // the click.
        if ((!GetCheckX()) || (GetCheckX() && Mathf.Abs(mouseDelta.x) < (MOVE_LENGTH * scale)))
        {
            if ((!GetCheckY()) || (GetCheckY() && Mathf.Abs(mouseDelta.y) < (MOVE_LENGTH * scale)))
            {
                SceneMain.Instance.ThePacksBehaviour.ClickedPackBase(this);
            }
        }
        // Set even when the movement test failed, so a drag also suppresses the release fallback.
        didClickThisFrame = true;
    }

    private void OnFailedDownloadTexturePreview()
    {
        TransformWaiting.gameObject.SetActive(false);
        SpriteFailed.SetActive(true);
        // Only the tile whose data is currently selected forwards the failure to the packs
        // behaviour.
        if (SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem == ThePackDataBase)
        {
            SceneMain.Instance.ThePacksBehaviour.OnFailedDownloadTexturePreview();
        }
    }

    public void StartWaitingForTexture()
    {
        SpriteBlack.gameObject.SetActive(true);
        SpritePreview.gameObject.SetActive(false);
        TransformWaiting.gameObject.SetActive(true);
        rotateWaiting = true;
    }

    public void ResetWaiting()
    {
        rotateWaiting = false;
        TransformWaiting.gameObject.SetActive(false);
        SpriteFailed.SetActive(false);
    }

    public void SetTexturePreview(bool isFeatured)
    {
        // The texture is applied only when data, material and an active tile are present, but the
        // waiting state below is cleared in every case.
        if (ThePackDataBase != null && SpritePreview.material != null && gameObject.activeInHierarchy)
        {
            if ((!isFeatured && TexturePreview != null) || (isFeatured && TextureFeatured != null))
            {
                SpritePreview.material.mainTexture = isFeatured ? TextureFeatured : TexturePreview;
                // Featured tiles are stretched wider, 60 by 25.6, while normal previews stay
                // square at 25.6.
                SpritePreview.transform.localScale = new Vector3(isFeatured ? 60f : 25.6f, 25.6f, 25.6f);
                SpritePreview.gameObject.SetActive(true);
                SpriteBlack.gameObject.SetActive(false);
            }
        }
        rotateWaiting = false;
        TransformWaiting.gameObject.SetActive(false);
        // The selected tile always passes TexturePreview here, even when it was called for a
        // featured texture.
        if (SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem == ThePackDataBase)
        {
            SceneMain.Instance.ThePacksBehaviour.SetPreviewTexture(TexturePreview);
        }
        OnSetTexturePreview();
    }

    private void Update()
    {
        if (rotateWaiting && TransformWaiting != null)
        {
            TransformWaiting.Rotate(-Vector3.forward * 360f * Time.deltaTime);
        }

        bool isFeatured = GetBaseType() == BASE_TYPE.FEATURED_GROUP;
        if (!rotateWaiting && ThePackDataBase != null)
        {
            // Repeats each frame while the material has no texture and no wait is running, as long
            // as the packs behaviour accepts this tile's position.
            if (SpritePreview.material.mainTexture == null && SceneMain.Instance.ThePacksBehaviour.CheckLoadTexturePosition(trans.position))
            {
                SceneMain.Instance.ThePacksBehaviour.LoadTexturePreview(ThePackDataBase, this, isFeatured, OnFailedDownloadTexturePreview, OnUpdateDownloadStatus);
            }
        }
    }

    private void OnUpdateDownloadStatus(float percentage)
    {
        // At 100 % the bar is hidden; the stored progress is reset only when the download object
        // exists.
        if (percentage >= 1f)
        {
            if (GoDownload != null)
            {
                GoDownload.SetActive(false);
                lastDownloadProgress = -1f;
            }
        }
        else
            if (lastDownloadProgress != percentage)
            {
                if (GoDownload != null && SpriteDownloadProgress != null && SpriteDownloadBackground != null)
                {
                    lastDownloadProgress = percentage;
                    // Bar width follows the background width; example: a background 200 wide at
                    // 0.25 gives a bar 50 wide and 5 high.
                    SpriteDownloadProgress.dimensions = new Vector2(SpriteDownloadBackground.dimensions.x * percentage, 5f);
                    GoDownload.SetActive(true);
                }
            }
    }
}
