// Stand-in for 2D Toolkit's tk2dCamera and tk2dCameraResolutionOverride: works out the screen extents in
// world units from the camera's pixel size and the first resolution override, and sets the Unity camera's
// orthographic size to match, so screen-to-world points use the same units. No rendering.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	private static tk2dCamera instance;

	/// The first tk2dCamera of the scene.
	public static tk2dCamera Instance
	{
		get
		{
			if (instance == null) instance = FindObjectOfType<tk2dCamera>();
			return instance;
		}
	}

	/// The layout the game is drawn for; FitHeight and FitWidth scale it to the screen.
	public int nativeResolutionWidth = 1024;
	public int nativeResolutionHeight = 768;
	public tk2dCameraResolutionOverride[] resolutionOverride = { new tk2dCameraResolutionOverride() };

	private void Awake()
	{
		if (instance == null) instance = this;
		UpdateCameraMatrix();
	}

	private void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	/// The visible area in world units, centred on the camera.
	public Rect ScreenExtents
	{
		get
		{
			Camera cam = GetComponent<Camera>();
			float w = cam != null ? cam.pixelWidth : Screen.width;
			float h = cam != null ? cam.pixelHeight : Screen.height;
			float pixelsPerUnit = PixelsPerUnit(w, h);
			w /= pixelsPerUnit;
			h /= pixelsPerUnit;
			Vector3 p = transform.position;
			return new Rect(p.x - w / 2f, p.y - h / 2f, w, h);
		}
	}

	private float PixelsPerUnit(float w, float h)
	{
		float s = 1f;
		tk2dCameraResolutionOverride o = resolutionOverride != null && resolutionOverride.Length > 0 ? resolutionOverride[0] : null;
		if (o != null)
		{
			switch (o.autoScaleMode)
			{
				case tk2dCameraResolutionOverride.AutoScaleMode.FitHeight: s = h / nativeResolutionHeight; break;
				case tk2dCameraResolutionOverride.AutoScaleMode.FitWidth: s = w / nativeResolutionWidth; break;
				default: s = o.scale; break;
			}
		}
		return s > 0f ? s : 1f;
	}

	/// Applies the override now: the Unity camera shows exactly ScreenExtents.
	public void UpdateCameraMatrix()
	{
		Camera cam = GetComponent<Camera>();
		if (cam == null) return;
		cam.orthographicSize = ScreenExtents.height / 2f;
	}
}

[System.Serializable]
public class tk2dCameraResolutionOverride
{
	public enum AutoScaleMode { None, FitWidth, FitHeight }

	public AutoScaleMode autoScaleMode = AutoScaleMode.None;
	/// Screen pixels per world unit when autoScaleMode is None.
	public float scale = 1f;
}
