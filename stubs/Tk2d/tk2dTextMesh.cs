// Stand-in for 2D Toolkit's tk2dTextMesh and tk2dFontData: a label keeps its text, colour, scale, anchor
// and wrap width so the host can print it; no mesh is built, and sizes are estimated from a default line
// height.
using UnityEngine;

// A text mesh draws through a MeshRenderer; callers read its bounds.
[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	/// Glyphs the mesh holds; longer text is cut.
	public int maxChars = 16;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public TextAnchor anchor = TextAnchor.LowerLeft;
	/// Wrap width in world units; 0 means no wrapping.
	public int wordWrapWidth;

	/// The maker's shorthand: sets the colour and commits.
	public Color colorCommit
	{
		set { color = value; Commit(); }
	}

	/// Rebuilds the mesh in 2D Toolkit; here the fields above are the whole state, so nothing is left to do.
	public void Commit()
	{
	}

	/// Size of the string as it would be laid out: half a line height per glyph, wrapped at wordWrapWidth.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		float lineHeight = tk2dFontData.DefaultLineHeight;
		float glyph = lineHeight * 0.5f;
		float width = 0f;
		int lines = 0;
		foreach (string line in (str ?? "").Split('\n'))
		{
			float w = line.Length * glyph;
			int rows = 1;
			if (wordWrapWidth > 0 && w > wordWrapWidth)
			{
				rows = Mathf.CeilToInt(w / wordWrapWidth);
				w = wordWrapWidth;
			}
			width = Mathf.Max(width, w);
			lines += rows;
		}
		return new Bounds(Vector3.zero, new Vector3(width * scale.x, lines * lineHeight * scale.y, 0f));
	}
}

public class tk2dFontData : MonoBehaviour
{
	/// Line height in world units.
	public const float DefaultLineHeight = 32f;
}
