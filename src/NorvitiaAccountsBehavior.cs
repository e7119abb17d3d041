using UnityEngine;

/// <summary>
/// The panel of the maker's account service (an outside server, not rebuilt): sign-in and the
/// account's copy of the save. Declared for the build; the accounts issue fills it.
/// </summary>
public class NorvitiaAccountsBehavior : NorvitiaPanel
{
    public bool hasAccount = false;
    public System.Action<bool> CallbackGameplayHasBeenFetched;
    public System.Action CallbackBeforeGameplayHasBeenFetched;

    public override Transform GetPanelTransform()
    {
        throw new System.NotImplementedException();
    }

    public override PANEL_TYPE GetPanelType()
    {
        throw new System.NotImplementedException();
    }

    public void ServerGetSave()
    {
        throw new System.NotImplementedException();
    }
}
