/*
 * Pack tile for featured groups. Pointer movement on both axes can cancel its click. Once its
 * featured texture is applied, it fills the header and price labels and their shadows from the
 * group data.
 */
using UnityEngine;

public class PackFeaturedGroup : PackBase
{
    public tk2dTextMesh LabelHeader;
    public tk2dTextMesh LabelHeaderShadow;
    public tk2dTextMesh LabelPrice;
    public tk2dTextMesh LabelPriceShadow;
    public override PackBase.BASE_TYPE GetBaseType()
    {
        return BASE_TYPE.FEATURED_GROUP;
    }

    public override bool GetCheckX()
    {
        return true;
    }

    public override bool GetCheckY()
    {
        return true;
    }

    public override void OnSetTexturePreview()
    {
        // The cast throws if the pack data is not a PackDataGroup.
        PackDataGroup pdg = (PackDataGroup)ThePackDataBase;
        LabelHeader.text = pdg.FeatureHeader;
        // maxChars is reset to the text length each time so the whole string fits; Commit applies
        // the change.
        LabelHeader.maxChars = LabelHeader.text.Length;
        LabelHeader.Commit();
        LabelHeaderShadow.text = LabelHeader.text;
        LabelHeaderShadow.maxChars = LabelHeaderShadow.text.Length;
        LabelHeaderShadow.Commit();
        // The sale price is used when the group is marked sale and has one; ShowPrice false blanks
        // the label either way.
        if (pdg.MarkGroup == "sale" && !string.IsNullOrEmpty(pdg.PriceSale))
        {
            LabelPrice.text = pdg.ShowPrice ? pdg.PriceSale : "";
        }
        else
        {
            LabelPrice.text = pdg.ShowPrice ? pdg.Price : "";
        }
        if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay)
        {
            // On Google Play a zero decimal price hides the price label.
            if (pdg.PriceDecimal == 0M)
            {
                LabelPrice.text = "";
            }
        }
        LabelPrice.maxChars = LabelPrice.text.Length;
        LabelPrice.Commit();
        LabelPriceShadow.text = LabelPrice.text;
        LabelPriceShadow.maxChars = LabelPriceShadow.text.Length;
        LabelPriceShadow.Commit();
        LabelHeader.gameObject.SetActive(true);
        LabelPrice.gameObject.SetActive(true);
    }
}
