using UnityEngine;

/// <summary>
/// The share panel. Declared for the build; a later issue fills it.
/// </summary>
public class ShareListBehaviour : NorvitiaPanel
{
    public override Transform GetPanelTransform()
    {
        throw new System.NotImplementedException();
    }

    public override PANEL_TYPE GetPanelType()
    {
        throw new System.NotImplementedException();
    }
}
