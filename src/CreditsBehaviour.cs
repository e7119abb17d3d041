using UnityEngine;

/// <summary>
/// The credits panel; it also checks promo codes. Declared for the build; the codes issue fills
/// it.
/// </summary>
public class CreditsBehaviour : NorvitiaPanel
{
    public override Transform GetPanelTransform()
    {
        throw new System.NotImplementedException();
    }

    public override PANEL_TYPE GetPanelType()
    {
        throw new System.NotImplementedException();
    }

    public bool SjekkTallet2(string code, bool flag)
    {
        throw new System.NotImplementedException();
    }
}
