/*
 * Holds only a reference to a PackBase.
 */
using UnityEngine;

public class TexturePreviewLoad{
	public PackBase packBase;
}
