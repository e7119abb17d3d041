/*
 * Positions a 2D Toolkit GUI object against the screen edges of a tk2dCamera, and sizes attached
 * sprites, colliders, masks, scroll parts and a text mesh to the screen extents. Awake decides
 * whether another anchor component on the same object handles layout, then registers this one in
 * Globals.ListGuiAnchor. Start runs Setup once at once and once more after two end-of-frame waits.
 * Setup either hands off to that other component or runs UpdateTransform and then
 * UpdateDimensions. Because of ExecuteInEditMode, this also runs in the editor.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class GuiAnchor : MonoBehaviour
{
	private Transform __transform;
	/// <summary>
	/// Caches the transform on first use. Any exception thrown while reading it is swallowed, and
	/// the property then returns null, which UpdateTransform checks for.
	/// </summary>
	private Transform trans
	{
		get
		{
			try
			{
				if(__transform == null)
				{
					__transform = transform;
				}
			}
			catch(System.Exception)
			{
			}
			
			return __transform;
		}
	}

	/// <summary>
	/// None on an axis keeps the current local coordinate on that axis instead of snapping it to an
	/// edge or the centre.
	/// </summary>
	public enum AnchorHorizontal {Left, Center, Right, None};
	public enum AnchorVertical {Upper, Middle, Lower, None};


	public Camera CameraGame; //If this is NULL, we'll just use tk2dCamera.Instance
	public tk2dCamera tk2dCamera;

	public AnchorHorizontal anchorHorizontal = AnchorHorizontal.None;
	public AnchorVertical anchorVertical = AnchorVertical.None;
	/// <summary>
	/// Added after anchoring. When the matching percentage flag is set, it is a fraction of the
	/// screen extent, so 0.1 on a 1024-wide screen becomes 102 after truncation; otherwise it is
	/// used unchanged.
	/// </summary>
	public Vector2 anchorOffset = Vector2.zero;

	public bool anchorOffsetUsePercentageX = false;
	public bool anchorOffsetUsePercentageY = false;

	public tk2dSlicedSprite slicedSprite;
	public Vector2 slicedSpriteSubtractDimensions;
	/// <summary>
	/// A component of -1 means no fixed size; the default -Vector3.one converts to (-1, -1). The
	/// fixed size, or the current size, is used only on axes whose subtract value is -1.
	/// </summary>
	public Vector2 slicedSpriteSize = -Vector3.one;
	public Vector2 slicedSpritePercentageDimensions = Vector2.one;

	public tk2dTiledSprite tiledSprite;
	public Vector2 tiledSpriteSubtractDimensions;
	public Vector2 tiledSpriteSize = -Vector3.one;
	public Vector2 tiledSpritePercentageDimensions = Vector2.one;

	public BoxCollider boxCollider;
	public Vector2 boxColliderSubtractDimensions;
	/// <summary>
	/// Fractions of the screen extent used for the collider centre. A value of 0 on an axis pins
	/// that axis to 0 before boxColliderCenterSubtractDimensions is taken away.
	/// </summary>
	public Vector2 boxColliderCenterDimensions;
	public Vector2 boxColliderCenterSubtractDimensions;

	public tk2dUIMask tk2dUIMask;
	public Vector2 tk2dUIMaskSubtractDimensions;

	public tk2dUIScrollableArea tk2dUIScrollableArea;
	public float tk2dUIScrollableAreaVisibleAreaLengthSubtract;

	public tk2dUIScrollbar tk2dUIScrollbar;
	public float tk2dUIScrollbarScrollBarLengthSubtract;

	public tk2dTextMesh tk2dTextMesh;
	public Vector2 tk2dTextMeshPercentageDimensions = Vector2.one;
	public bool tk2dTextMeshUseWordWrap = false;
	public float tk2dTextMeshWordWrapSubtract;
	public float tk2dTextMeshMaxWordWrap;

	public bool tk2dTextMeshUseScale = false;
	public float tk2dTextMeshMaxWordSize;


	[HideInInspector]
	public GuiAnchoriPhoneX AnchoriPhoneX = null;
	/// <summary>
	/// Lets Setup resolve the delegate itself if it is called before Awake has run.
	/// </summary>
	private bool ranSetupAnchors = false;

	public virtual void Awake()
	{
		//The iPhoneX anchoring requires much more pixel adjustments, so we've created a subclass for that
		//We just manually set the AnchoriPhoneX to avoid any trickery with getting the real type.GetType
		ResetAnchors();
		SetupAnchors();

		Globals.ListGuiAnchor.Add(this);
	}
	public virtual void Start()
	{
		Setup();
		StartCoroutine(LateStart());
	}
	IEnumerator LateStart()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Setup();
	}	

	private void ResetAnchors()
	{
		AnchoriPhoneX = null;
		ranSetupAnchors = false;
	}
	private void SetupAnchors()
	{
		GuiAnchoriPhoneX anchor_IPhoneX = gameObject.GetComponent<GuiAnchoriPhoneX>();
		// Delegates only when this object is the base type, a GuiAnchoriPhoneX sits on the same
		// GameObject, and its static check passes. This keeps the derived component from pointing
		// at itself.
		if((this as GuiAnchoriPhoneX == null) && anchor_IPhoneX != null && GuiAnchoriPhoneX.IsiPhoneX())
		{
			AnchoriPhoneX = anchor_IPhoneX;
		}
		ranSetupAnchors = true;
	}

	public void Setup() 
	{ 
		if(ranSetupAnchors == false)
		{
			SetupAnchors();
		}

		// When delegating, none of this component's own positioning or sizing runs.
		if(AnchoriPhoneX != null)
		{
			AnchoriPhoneX.Setup();
		}
		else
		{
			// Unassigned cameras default to the static tk2dCamera.Instance.
			if(CameraGame == null)
			{
				CameraGame = tk2dCamera.Instance.GetComponent<Camera>();
			}
			if(tk2dCamera == null)
			{
				tk2dCamera = tk2dCamera.Instance;
			}
			
			// Transform comes first because the text-mesh branch of UpdateDimensions reads the
			// anchored position.
			UpdateTransform();
			UpdateDimensions();
		}
	}

	private void UpdateDimensions()
	{
		if(tk2dCamera == null)
		{
			return;
		}

		if(slicedSprite != null)
		{
			Vector2 newDimension = slicedSprite.dimensions;
			Vector2 newDimension2 = Vector2.zero;

			// Screen size minus the subtract values. For example, a width of 1024 with subtract.x
			// 100 and percentage.x 0.5 gives 924 × 0.5 = 462.
			newDimension2 = new Vector2(tk2dCamera.ScreenExtents.width, Mathf.Abs(tk2dCamera.ScreenExtents.height)) - slicedSpriteSubtractDimensions;

			if(slicedSpriteSize.x != -1)	newDimension.x = slicedSpriteSize.x;
			if(slicedSpriteSize.y != -1)	newDimension.y = slicedSpriteSize.y;

			// A subtract value of exactly -1 keeps the fixed or current size on that axis. For
			// example, a fixed size.x of 300 with percentage 0.5 gives 150.
			if(slicedSpriteSubtractDimensions.x == -1) newDimension2.x = newDimension.x;
			if(slicedSpriteSubtractDimensions.y == -1) newDimension2.y = newDimension.y;

			newDimension2.x *= slicedSpritePercentageDimensions.x;
			newDimension2.y *= slicedSpritePercentageDimensions.y;

			// Truncates to whole units after scaling.
			newDimension2.x = (int)newDimension2.x;
			newDimension2.y = (int)newDimension2.y;

			slicedSprite.dimensions = newDimension2;
		}
        
		if(tiledSprite != null)
		{
			Vector2 newDimension = tiledSprite.dimensions;
			Vector2 newDimension2 = Vector2.zero;

			newDimension2 = new Vector2(tk2dCamera.ScreenExtents.width, Mathf.Abs(tk2dCamera.ScreenExtents.height)) - tiledSpriteSubtractDimensions;

			if(tiledSpriteSize.x != -1)	newDimension.x = tiledSpriteSize.x;
			if(tiledSpriteSize.y != -1)	newDimension.y = tiledSpriteSize.y;

			if(tiledSpriteSubtractDimensions.x == -1) newDimension2.x = newDimension.x;
			if(tiledSpriteSubtractDimensions.y == -1) newDimension2.y = newDimension.y;

			newDimension2.x *= tiledSpritePercentageDimensions.x;
			newDimension2.y *= tiledSpritePercentageDimensions.y;

			newDimension2.x = (int)newDimension2.x;
			newDimension2.y = (int)newDimension2.y;

			tiledSprite.dimensions = newDimension2;
		}	
		
		if(boxCollider != null)
		{
			Vector3 newDimension = boxCollider.size;
			Vector3 newDimension2 = Vector3.zero;

			// The depth (z) keeps the collider's current value, and only x and y follow the
			// screen.
			newDimension2 = new Vector3(tk2dCamera.ScreenExtents.width, Mathf.Abs(tk2dCamera.ScreenExtents.height), newDimension.z) - (Vector3)boxColliderSubtractDimensions;

			if(boxColliderSubtractDimensions.x == -1) newDimension2.x = newDimension.x;
			if(boxColliderSubtractDimensions.y == -1) newDimension2.y = newDimension.y;

			boxCollider.size = newDimension2;


			newDimension = boxCollider.center;
			// For example, width 1024, centre fraction 0.5 and subtract.x 24 give 488; a centre
			// subtract of 8 then makes it 480.
			newDimension2 = new Vector3(tk2dCamera.ScreenExtents.width * boxColliderCenterDimensions.x - boxColliderSubtractDimensions.x,
			                            Mathf.Abs(tk2dCamera.ScreenExtents.height) * boxColliderCenterDimensions.y - boxColliderSubtractDimensions.y,
			                            newDimension.z);

			if(boxColliderCenterDimensions.x == 0) newDimension2.x = 0;
			if(boxColliderCenterDimensions.y == 0) newDimension2.y = 0;

			newDimension2.x -= boxColliderCenterSubtractDimensions.x;
			newDimension2.y -= boxColliderCenterSubtractDimensions.y;

			boxCollider.center = newDimension2;

		}
		
		if(tk2dUIMask != null)
		{
			Vector2 newDimension = tk2dUIMask.size;
			Vector2 newDimension2 = Vector2.zero;

			newDimension2 = new Vector2(tk2dCamera.ScreenExtents.width, Mathf.Abs(tk2dCamera.ScreenExtents.height)) - tk2dUIMaskSubtractDimensions;

			if(tk2dUIMaskSubtractDimensions.x == -1)	newDimension2.x = newDimension.x;
			if(tk2dUIMaskSubtractDimensions.y == -1)	newDimension2.y = newDimension.y;

			tk2dUIMask.size = newDimension2;
			// Build applies the new size to the mask.
			tk2dUIMask.Build();

		}		
		
		if(tk2dUIScrollableArea != null)
		{
			float newLength = 0;
			// Only the X and Y axis settings set a length; any other value assigns 0.
			if(tk2dUIScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis)
			{
				newLength = tk2dCamera.ScreenExtents.width - tk2dUIScrollableAreaVisibleAreaLengthSubtract;
			}
			if(tk2dUIScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.YAxis)
			{
				newLength = Mathf.Abs(tk2dCamera.ScreenExtents.height) - tk2dUIScrollableAreaVisibleAreaLengthSubtract;
			}
			tk2dUIScrollableArea.VisibleAreaLength = newLength;
		}
		
		if(tk2dUIScrollbar != null)
		{
			float newLength = 0;
			// Any setting other than YAxis measures along the width.
			if(tk2dUIScrollbar.scrollAxes == tk2dUIScrollbar.Axes.YAxis)
			{
				newLength = Mathf.Abs(tk2dCamera.ScreenExtents.height);
			}
			else
			{
				newLength = Mathf.Abs(tk2dCamera.ScreenExtents.width);
			}
			newLength -= tk2dUIScrollbarScrollBarLengthSubtract;
			tk2dUIScrollbar.scrollBarLength = newLength;
		}
		
		if(tk2dTextMesh != null)
		{
			// Measured before the position and scale below change, from the text the mesh
			// currently holds.
			Vector2 labelSize = tk2dTextMesh.GetEstimatedMeshBoundsForString(tk2dTextMesh.text).size;
			// Read before the inner UpdateTransform call, so the stored result is this position
			// plus the label offset. When reached through Setup on an anchored axis, this is the
			// anchor position Setup just set, so a repeat Setup adds the offset once rather than
			// stacking it.
			Vector3 newDimension = trans.localPosition;

			UpdateTransform();

			// Shifts by a fraction of the label size. A width of 200 with percentage -0.5 moves
			// the label 100 to the left.
			newDimension.x += (int)(labelSize.x * tk2dTextMeshPercentageDimensions.x);
			newDimension.y += (int)(labelSize.y * tk2dTextMeshPercentageDimensions.y);

			trans.localPosition = newDimension;

			if(tk2dTextMeshUseWordWrap == true)
			{
				// Screen width minus the subtract value, capped at the maximum. For example, 1024
				// − 100 = 924, capped to 600. Commit rebuilds the mesh with the new wrap width.
				float maxWidth = tk2dCamera.ScreenExtents.width - tk2dTextMeshWordWrapSubtract;
				if(maxWidth > tk2dTextMeshMaxWordWrap) maxWidth = tk2dTextMeshMaxWordWrap;

				tk2dTextMesh.wordWrapWidth = (int)maxWidth;
				tk2dTextMesh.Commit();
			}

			// Both -1 and 0 turn the shrinking off.
			if(tk2dTextMeshUseScale == true && tk2dTextMeshMaxWordSize != -1 && tk2dTextMeshMaxWordSize != 0)
			{
				if(labelSize.x > tk2dTextMeshMaxWordSize)
				{
					// Uniform scale-down so the label fits. A label 400 wide with a maximum of 300
					// gets a scale of 0.75; narrower labels reset to 1.
					float scaleIncrease = tk2dTextMeshMaxWordSize / labelSize.x;
					trans.localScale = new Vector3(scaleIncrease, scaleIncrease, scaleIncrease);
				}	
				else
				{
					trans.localScale = Vector3.one;
				}

			}	
		}
	}

	private void UpdateTransform()
	{
		if(tk2dCamera != null && trans != null)
		{
			float windowSizex = tk2dCamera.ScreenExtents.width * (1);
			float windowSizey = tk2dCamera.ScreenExtents.height * (1);
			// Unity's Rect does not normalise a negative height, so top is height/2 and bottom is
			// −height/2. On 1024×768 this gives left −512, right 512, top 384, bottom −384, and
			// both centres 0.
			Rect r = new Rect(-(windowSizex/2) ,(windowSizey/2) ,windowSizex ,-windowSizey);
			
			float top = r.yMin;
			float bottom = r.yMax;
			float centerY = (bottom + top) * 0.5f;
			
			float left = r.xMin;
			float right = r.xMax;
			float centerX = (left + right) * 0.5f;
			
			
			Vector3 currentPosition = trans.localPosition;
			Vector3 anchorPosition = Vector3.zero;
			
			float x = 0;
			float y = 0;
			
			switch(anchorHorizontal)
			{
			case AnchorHorizontal.Left:		x = left; 		break;
			case AnchorHorizontal.Center:	x = centerX; 	break;
			case AnchorHorizontal.Right:	x = right; 		break;
			case AnchorHorizontal.None:		x = currentPosition.x; 		break;
			}

			switch(anchorVertical)
			{
			case AnchorVertical.Upper:		y = top; 		break;
			case AnchorVertical.Middle:		y = centerY; 	break;
			case AnchorVertical.Lower:		y = bottom; 	break;
			case AnchorVertical.None:		y = currentPosition.y; 		break;
			}
			
			Vector3 calculatedAnchorPosition = new Vector3(x, y, currentPosition.z);
			Vector3 calculatedNewPosition = Vector3.zero;
			// In percentage mode the offset is truncated to whole units; z is never offset.
			calculatedNewPosition = calculatedAnchorPosition + new Vector3((anchorOffsetUsePercentageX) ? (int)(anchorOffset.x * windowSizex) : anchorOffset.x, (anchorOffsetUsePercentageY) ? (int)(anchorOffset.y * windowSizey) : anchorOffset.y, 0);
			
			// Skips the transform write when the position is already correct.
			if(trans.localPosition != calculatedNewPosition)
			{
				trans.localPosition = calculatedNewPosition;
			}
		}
	}
}
