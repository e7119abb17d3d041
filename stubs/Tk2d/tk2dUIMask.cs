// Stand-in for 2D Toolkit's tk2dUIMask: keeps the masked area's size; Build would remake the masking mesh,
// and with no rendering there is none to make.
using UnityEngine;

public class tk2dUIMask : MonoBehaviour
{
	public Vector2 size = new Vector2(1f, 1f);

	public void Build()
	{
	}
}
