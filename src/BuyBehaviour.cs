using UnityEngine;

/// <summary>
/// Buying packs from the shop and unlocking bought ones. Declared for the build; the shop issue
/// fills it.
/// </summary>
public class BuyBehaviour : MonoBehaviour
{
    public string purchasingId = "";

    public void BuyItem(string id)
    {
        throw new System.NotImplementedException();
    }

    public void PurchasedPack(PackDataGroup pack, bool fromStore, bool quiet = false)
    {
        throw new System.NotImplementedException();
    }

    public void StopWaiting()
    {
        throw new System.NotImplementedException();
    }

    public void FinishThePurchase()
    {
        throw new System.NotImplementedException();
    }

    public void PurchaseWasSuccessful(bool restoring)
    {
        throw new System.NotImplementedException();
    }
}
