/*
 * Group header whose buy button opens a fixed shop page on web builds, with the lower-cased
 * platform name as the query. Elsewhere it buys the group ID, adding ".sale" when the group is
 * marked sale and has a sale price.
 */
using System;
using UnityEngine;

public class PackGroupHeader : NorvitiaMonoBehaviour
{
    public tk2dTextMesh LabelHeader;
    public tk2dTextMesh LabelDescription;
    public tk2dTextMesh LabelButtonBuy;
    public tk2dTextMesh LabelInfo;
    public GameObject GoButtonBuy;

    /// <summary>
    /// Set from code and hidden in the inspector; when null, ButtonBuy does nothing off the web.
    /// </summary>
    [HideInInspector]
    public PackDataGroup ThePackDataGroup;

    public void ButtonBuy()
    {
        if (Globals.IsWeb())
        {
            Application.OpenURL("https://shop.example/puzzles/?" + NorvitiaPlatform.platformType.ToString().ToLower());
        }
        else
        {
            if (ThePackDataGroup != null)
            {
                if (ThePackDataGroup.MarkGroup == "sale" && !string.IsNullOrEmpty(ThePackDataGroup.PriceSale))
                {
                    SceneMain.Instance.TheBuyBehaviour.BuyItem(ThePackDataGroup.ID + ".sale");
                }
                else
                {
                    SceneMain.Instance.TheBuyBehaviour.BuyItem(ThePackDataGroup.ID);
                }
            }
        }
    }
}
