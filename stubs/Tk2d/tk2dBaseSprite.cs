// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dTiledSprite): keep
// the collection, sprite id, colour, scale and dimensions so the host can print them; no mesh is built.
// CurrentSprite.name is the sprite's name.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData Collection;
	public int spriteId;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	/// The definition shown, or null when the collection has none at spriteId.
	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (Collection == null || spriteId < 0 || spriteId >= Collection.Count) return null;
			return Collection.spriteDefinitions[spriteId];
		}
	}


	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		Collection = newCollection;
		spriteId = newSpriteId;
	}

	/// Shows the named sprite. A name the collection lacks becomes a blank placeholder the size of the
	/// current sprite (icons swapped in place share a size); returns false then.
	public bool SetSprite(string spriteName)
	{
		if (Collection == null) Collection = gameObject.AddComponent<tk2dSpriteCollectionData>();
		int id = Collection.GetSpriteIdByName(spriteName, -1);
		bool found = id >= 0;
		if (!found) id = Collection.AddPlaceholder(spriteName, CurrentSprite != null ? CurrentSprite.boundsData[1] : Vector3.zero);
		spriteId = id;
		return found;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	/// Size in world units.
	public Vector2 dimensions;
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	/// Size in world units.
	public Vector2 dimensions;
}
