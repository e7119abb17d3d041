// Stand-in for 2D Toolkit's tk2dSpriteCollectionData and tk2dSpriteDefinition: a collection is a list of
// named sprite definitions (geometry, uvs, material) and its materials. There is no art: a sprite asked
// for by a name the collection lacks gets a blank placeholder definition under that name.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Material[] materials = new Material[0];
	public Material[] materialInsts;

	/// The collection for the current platform: this one, with its material instances made on first use.
	public tk2dSpriteCollectionData inst
	{
		get
		{
			if (materialInsts == null || materialInsts.Length == 0) materialInsts = (Material[])materials.Clone();
			return this;
		}
	}

	public int Count { get { return spriteDefinitions.Length; } }

	public int GetSpriteIdByName(string name, int defaultValue)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
		return defaultValue;
	}

	/// Adds a blank definition of the given size (centred on the origin) and returns its id.
	public int AddPlaceholder(string name, Vector3 size)
	{
		var def = new tk2dSpriteDefinition { name = name };
		def.boundsData[1] = size;
		def.untrimmedBoundsData[1] = size;
		System.Array.Resize(ref spriteDefinitions, spriteDefinitions.Length + 1);
		spriteDefinitions[spriteDefinitions.Length - 1] = def;
		return spriteDefinitions.Length - 1;
	}
}

[System.Serializable]
public class tk2dSpriteDefinition
{
	public string name = "";
	/// [0] the centre, [1] the size, in world units.
	public Vector3[] boundsData = new Vector3[2];
	public Vector3[] untrimmedBoundsData = new Vector3[2];
	public Vector3[] positions = new Vector3[0];
	public Vector2[] uvs = new Vector2[0];
	public int[] indices = new int[0];
	public Material material;

	public Bounds GetBounds() { return new Bounds(boundsData[0], boundsData[1]); }
}
