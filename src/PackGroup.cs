/*
 * Pack tile for a group; only vertical movement can cancel a click, so horizontal drags still
 * count as taps.
 */
using UnityEngine;

public class PackGroup : PackBase
{
    public tk2dTextMesh LabelHeader;
    public GameObject GoBanner;
    public tk2dTextMesh LabelBanner;
    public tk2dBaseSprite SpriteBanner;
    public GameObject GoSpriteHidden;
    public GameObject GoPurchased;

    public override PackBase.BASE_TYPE GetBaseType()
    {
        return BASE_TYPE.GROUP;
    }

    public override bool GetCheckX()
    {
        return false;
    }

    public override bool GetCheckY()
    {
        return true;
    }
}
