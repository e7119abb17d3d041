using UnityEngine;

/// <summary>
/// Buying packs from the shop and unlocking bought ones. The store answers through
/// NorvitiaIapSystem; a bought pack moves from the shop into the collection and is saved.
/// </summary>
public class BuyBehaviour : MonoBehaviour
{
    public string purchasingId = "";

    public void BuyItem(string id)
    {
        purchasingId = id;
        NorvitiaIapSystem.Instance.BuyItem(id);
    }

    /// <summary>
    /// Codes and restores pass quiet; a purchase from the store thanks the player and shows the
    /// pack again, now in the collection. The premium pack also unlocks custom photos.
    /// </summary>
    public void PurchasedPack(PackDataGroup pack, bool fromStore, bool quiet = false)
    {
        if (pack == null)
        {
            return;
        }
        pack.IsBought = true;
        pack.IsRevoked = false;
        if (fromStore)
        {
            pack.PurchasedOnPlatform = (int)NorvitiaPlatform.platformType;
        }
        if (pack.ID == "premium")
        {
            Globals.options.KulKar = true;
        }
        Globals.options.BoughtPacks = Globals.options.BoughtPacks.Replace(pack.ID + "|", "") + pack.ID + "|";
        SceneMain.Instance.ThePacksBehaviour.UpdateAvailablePacks();
        Globals.saveManager.Save(false, true);
        if (!quiet)
        {
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("THANKS FOR YOUR PURCHASE", ""), Globals.textManager.GetText("OK", ""));
            if (SceneMain.Instance.ThePacksBehaviour.IsActive)
            {
                SceneMain.Instance.ThePacksBehaviour.ShowList(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup);
            }
        }
    }

    public void StopWaiting()
    {
        purchasingId = "";
    }

    public void FinishThePurchase()
    {
        StopWaiting();
    }

    /// <summary>
    /// purchasingId is the store's product ID: a store prefix and the ".sale" suffix are dropped
    /// to find the pack.
    /// </summary>
    public void PurchaseWasSuccessful(bool restoring)
    {
        string id = purchasingId.ToLower();
        if (id.EndsWith(NorvitiaIapSystem.SALE_SUFFIX))
        {
            id = id.Substring(0, id.Length - NorvitiaIapSystem.SALE_SUFFIX.Length);
        }
        id = id.Substring(id.LastIndexOf('.') + 1);
        PurchasedPack(SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList(id), true, restoring);
    }
}
