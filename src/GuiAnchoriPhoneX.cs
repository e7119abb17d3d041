/*
 * Derived anchor component whose empty Awake and Start keep the base class from registering or
 * positioning it. It acts only when a base GuiAnchor on the same object calls its Setup.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuiAnchoriPhoneX : GuiAnchor
{
	public static bool IsiPhoneX() 
	{
		return false;
	}

	private static bool IsIpad()
	{
		// Uses Globals.CameraGame when set, otherwise the camera on tk2dCamera.Instance.
		Camera m_camera = (Globals.CameraGame == null) ? tk2dCamera.Instance.GetComponent<Camera>() : Globals.CameraGame;

		float minScreen = Mathf.Min(m_camera.pixelWidth, m_camera.pixelHeight);
		float maxScreen = Mathf.Max(m_camera.pixelWidth, m_camera.pixelHeight);

		// A long-to-short side ratio under 1.6 returns true. For example, 2048×1536 (1.33) returns
		// true and 1920×1080 (1.78) returns false.
		if (maxScreen / minScreen < 1.6f){
			return true;
		}
		return false;
	}

	public override void Awake()
	{

	}
	public override void Start()
	{

	}

}
