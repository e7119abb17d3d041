using UnityEngine;

/// <summary>
/// The start screen and the first-launch tutorial puzzle. Declared for the build; the start issue
/// fills it.
/// </summary>
public class StartupBehaviour : NorvitiaPanel
{
    public override Transform GetPanelTransform()
    {
        throw new System.NotImplementedException();
    }

    public override PANEL_TYPE GetPanelType()
    {
        throw new System.NotImplementedException();
    }

    public void Setup()
    {
        throw new System.NotImplementedException();
    }

    public void ShowTutorialMessage()
    {
        throw new System.NotImplementedException();
    }
}
