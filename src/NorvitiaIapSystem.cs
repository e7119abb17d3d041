/*
 * Registers the game's non-consumable puzzle-pack products with a store and turns store events
 * into pack unlocks, prices and messages. Setup picks one of two back ends: on Google Play it
 * drives the VoxelBusters Essential Kit billing services, and on other store platforms it starts
 * Unity IAP with this object as the listener. PC and Web use neither. Both paths share
 * isInitialized, the customer-request flags and one product list, and both strip ".sale" from
 * product ids to find the matching PackDataGroup. A successful purchase goes through
 * PurchaseSuccessful into FinishPurchase, which also closes every failure and cancel path. Until a
 * store reports success, BuyItem and RestoreItems only show a failure message and the updaters do
 * nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class NorvitiaIapSystem : IDetailedStoreListener
{
	public const string AMAZON_ID_PREFIX = "com.norvitia.android.jigsawpuzzleepic.";

	public const string MAC_ID_PREFIX = "com.norvitia.mac.jigsawpuzzleepic.pack.";

    /// <summary>
    /// Appended to a base id to form the discounted twin of a pack, e.g. "lakes4" becomes
    /// "lakes4.sale"; price and restore code strip it again to reach the same PackDataGroup.
    /// </summary>
    public const string SALE_SUFFIX = ".sale";

    /// <summary>
    /// Backing field for Instance; null until first access.
    /// </summary>
    static NorvitiaIapSystem s_Instance = null;

	/// <summary>
	/// Unity IAP controller, set only in OnInitialized; BuyItem and the Unity IAP updaters
	/// dereference it, so it is used only once isInitialized has been set by that callback.
	/// </summary>
	IStoreController controller;

	/// <summary>
	/// Set in OnInitialized and used by RestoreItems to restore Apple transactions.
	/// </summary>
	IAppleExtensions appleExtensions;

	/// <summary>
	/// Used by OnPurchaseFailed to log the store-specific error code of the last failed purchase.
	/// </summary>
	ITransactionHistoryExtensions transactionHistoryExtensions;

	/// <summary>
	/// Shared by both back ends: set by OnInitialized (Unity IAP) or OnInitializeStoreComplete
	/// (Essential Kit). It gates Setup re-entry, buying, restoring and the price and ownership
	/// updaters.
	/// </summary>
	bool isInitialized = false;

	/// <summary>
	/// Written by the Unity IAP failure callbacks; BuyItem and RestoreItems read it to add a
	/// settings hint to their failure message when purchasing is unavailable.
	/// </summary>
	InitializationFailureReason initFailedReason;

	/// <summary>
	/// Holds the Essential Kit error when store initialization fails; stored only, nothing in this
	/// class reads it back.
	/// </summary>
	VoxelBusters.CoreLibrary.Error initFailedError;

	/// <summary>
	/// True only while a user-started Apple restore is running; OnAppleRestoreTransactions reads it
	/// to decide whether to show the restore result and then clears it.
	/// </summary>
	public bool customerRequestedRestore;

	/// <summary>
	/// Set just before a store purchase call and cleared by FinishPurchase. Transaction callbacks
	/// use it to tell a user-started purchase from one the store delivers on its own, and to decide
	/// whether a failure message is shown.
	/// </summary>
	public bool customerRequestedPurchase;

	/// <summary>
	/// Set whenever a purchase or owned item is unlocked. RestoreItems clears it before an Apple
	/// restore, so afterwards it tells whether the restore unlocked anything.
	/// </summary>
	public bool didUnlockPurchase;

	/// <summary>
	/// Lazily created single instance; the first read runs the constructor, which builds the
	/// product list.
	/// </summary>
	public static NorvitiaIapSystem Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new NorvitiaIapSystem();
			}

			return s_Instance;
		}
	}

	/// <summary>
	/// Every product id the stores are told about, in the order Setup registers them. With sales
	/// enabled, the second half holds the ".sale" twins.
	/// </summary>
	public List<IapItem> listIapItems = new List<IapItem>();

	/// <summary>
	/// Builds the fixed catalogue of pack ids. Only "premium" is created with the flag that gives
	/// it the iOS bundle prefix on Apple stores.
	/// </summary>
	public NorvitiaIapSystem()
	{
		listIapItems.Clear();
		listIapItems = new List<IapItem>
		{
			new IapItem("lakes4"),
			new IapItem("adventure4"),
			new IapItem("mountains4"),
			new IapItem( "fishing3"),
			new IapItem("indonesia"),
			new IapItem( "illinois"),
			new IapItem("handcraft3"),
			new IapItem("cuisine"),
			new IapItem("exploration4"),
			new IapItem("vibrantcolors4"),
			new IapItem("babyanimals4"),
			new IapItem("birds4"),
			new IapItem("exploration3"),
			new IapItem("vibrantcolors3"),
			new IapItem("farming4"),
			new IapItem("aerial4"),
			new IapItem("wildflowers2"),
			new IapItem("trains2"),
			new IapItem("sunsets2"),
			new IapItem("fishing2"),
			new IapItem("thailand2"),
			new IapItem("sports3"),
			new IapItem("handcraft2"),
			new IapItem("coffee3"),
			new IapItem("exploration2"),
			new IapItem("backpacking2"),
			new IapItem("tools2"),
			new IapItem("music2"),
			new IapItem("england2"),
			new IapItem("desserts3"),
			new IapItem("sports2"),
			new IapItem("tools"),
			new IapItem("coffee2"),
			new IapItem("vibrantcolors2"),
			new IapItem("desserts2"),
			new IapItem("mexico2"),
			new IapItem("safari3"),
			new IapItem("machines2"),
			new IapItem("halloween2"),
			new IapItem("brazil2"),
			new IapItem("countryside3"),
			new IapItem("jungle3"),
			new IapItem("roadtrip3"),
			new IapItem("travel3"),
			new IapItem("stunninglandscapes3"),
			new IapItem("vibrantcolors"),
			new IapItem("adventure3"),
			new IapItem("aerial3"),
			new IapItem("stunninglandscapes2"),
			new IapItem("roadtrip2"),
			new IapItem("zen3"),
			new IapItem("pennsylvania"),
			new IapItem("ukraine"),
			new IapItem("buildings2"),
			new IapItem("dogs4"),
			new IapItem("cats4"),
			new IapItem("countryside2"),
			new IapItem("japan2"),
			new IapItem("buildings"),
			new IapItem("cartoons3"),
			new IapItem("magicalnature3"),
			new IapItem("powernature3"),
			new IapItem("interiors3"),
			new IapItem("forests3"),
			new IapItem("farming3"),
			new IapItem("idaho"),
			new IapItem("colorfulanimals3"),
			new IapItem("complex4"),
			new IapItem("surreal"),
			new IapItem("zen2"),
			new IapItem("sailing3"),
			new IapItem("louisiana"),
			new IapItem("safari2"),
			new IapItem("mist3"),
			new IapItem("russia2"),
			new IapItem("nevada"),
			new IapItem("aerial2"),
			new IapItem("desserts"),
			new IapItem("epiclandscapes3"),
			new IapItem("tropicaldreams"),
			new IapItem("interiors2"),
			new IapItem("india2"),
			new IapItem("china2"),
			new IapItem("cartoons2"),
			new IapItem("colorfulanimals2"),
			new IapItem("sailing2"),
			new IapItem("vegetables3"),
			new IapItem("europe3"),
			new IapItem("asia3"),
			new IapItem("famouspaintings4"),
			new IapItem("famouspaintings3"),
			new IapItem("cuteanimals3"),
			new IapItem("travel2"),
			new IapItem("paradise3"),
			new IapItem("africa3"),
			new IapItem("australia2"),
			new IapItem("europe2"),
			new IapItem("arizona"),
			new IapItem("vintage3"),
			new IapItem("cartoons"),
			new IapItem("horses3"),
			new IapItem("epiclandscapes2"),
			new IapItem("winterdreams"),
			new IapItem("summerdreams"),
			new IapItem("fjords"),
			new IapItem("montana"),
			new IapItem("portugal"),
			new IapItem("vegetables2"),
			new IapItem("beachlife"),
			new IapItem("tropicalanimals3"),
			new IapItem("colorfulanimals"),
			new IapItem("horses2"),
			new IapItem("gardening3"),
			new IapItem("christmas3"),
			new IapItem("summer3"),
			new IapItem("spring3"),
			new IapItem("winter3"),
			new IapItem("autumn3"),
			new IapItem("forests2"),
			new IapItem("colorado"),
			new IapItem("complex3"),
			new IapItem("babyanimals3"),
			new IapItem("wales"),
			new IapItem("bridges"),
			new IapItem("architecture"),
			new IapItem("machines"),
			new IapItem("stilllife3"),
			new IapItem("washingtondc"),
			new IapItem("wildlife3"),
			new IapItem("pets3"),
			new IapItem("vegetables"),
			new IapItem("aerial"),
			new IapItem("summerfun"),
			new IapItem("winterfun"),
			new IapItem("morningtime"),
			new IapItem("scrambledwords"),
			new IapItem("austria"),
			new IapItem("epiclandscapes"),
			new IapItem("stunninglandscapes"),
			new IapItem("switzerland"),
			new IapItem("vintage2"),
			new IapItem("space3"),
			new IapItem("interiors"),
			new IapItem("roadtrip"),
			new IapItem("famouslandmarks"),
			new IapItem("wildlife2"),
			new IapItem("antiquities2"),
			new IapItem("zen"),
			new IapItem("exploration"),
			new IapItem("wildflowers"),
			new IapItem("paradise2"),
			new IapItem("sealife3"),
			new IapItem("caribbean"),
			new IapItem("texas"),
			new IapItem("gardening2"),
			new IapItem("complex2"),
			new IapItem("beaches3"),
			new IapItem("dogs3"),
			new IapItem("cats3"),
			new IapItem("powernature2"),
			new IapItem("farming2"),
			new IapItem("adventure2"),
			new IapItem("tropicalanimals2"),
			new IapItem("philippines"),
			new IapItem("magicalnature2"),
			new IapItem("jungle2"),
			new IapItem("citylife3"),
			new IapItem("california"),
			new IapItem("tropical3"),
			new IapItem("mountains3"),
			new IapItem("lakes3"),
			new IapItem("florida"),
			new IapItem("egypt"),
			new IapItem("birds3"),
			new IapItem("tropicalanimals"),
			new IapItem("magicalnature"),
			new IapItem("ireland"),
			new IapItem("sweets3"),
			new IapItem("coffee"),
			new IapItem("stilllife2"),
			new IapItem("newyork"),
			new IapItem("africa2"),
			new IapItem("asia2"),
			new IapItem("europe"),
			new IapItem("cuteanimals2"),
			new IapItem("colors4"),
			new IapItem("beaches2"),
			new IapItem("serenity"),
			new IapItem("kids4"),
			new IapItem("france2"),
			new IapItem("germany2"),
			new IapItem("hawaii"),
			new IapItem("usa4"),
			new IapItem("mountains2"),
			new IapItem("lakes2"),
			new IapItem("canada2"),
			new IapItem("food3"),
			new IapItem("fishing"),
			new IapItem("summersports"),
			new IapItem("wintersports"),
			new IapItem("complex"),
			new IapItem("mist2"),
			new IapItem("fruit3"),
			new IapItem("flowers3"),
			new IapItem("tropical2"),
			new IapItem("citylife2"),
			new IapItem("space2"),
			new IapItem("animals3"),
			new IapItem("forests"),
			new IapItem("easter2"),
			new IapItem("pets2"),
			new IapItem("majestic3"),
			new IapItem("sealife2"),
			new IapItem("babyanimals2"),
			new IapItem("colors3"),
			new IapItem("christmas2"),
			new IapItem("backpacking"),
			new IapItem("vangogh"),
			new IapItem("handcraft"),
			new IapItem("countryside"),
			new IapItem("cruise"),
			new IapItem("kids3"),
			new IapItem("thailand"),
			new IapItem("scotland"),
			new IapItem("argentina"),
			new IapItem("newzealand"),
			new IapItem("mexico"),
			new IapItem("scandinavia"),
			new IapItem("lasvegas"),
			new IapItem("food2"),
			new IapItem("fruit2"),
			new IapItem("summer2"),
			new IapItem("spring2"),
			new IapItem("autumn2"),
			new IapItem("sweets2"),
			new IapItem("winter2"),
			new IapItem("paradise"),
			new IapItem("mist"),
			new IapItem("cats2"),
			new IapItem("dogs2"),
			new IapItem("birds2"),
			new IapItem("flowers2"),
			new IapItem("wildlife"),
			new IapItem("norway"),
			new IapItem("travel"),
			new IapItem("jungle"),
			new IapItem("lakes"),
			new IapItem("mountains"),
			new IapItem("india"),
			new IapItem("citylife"),
			new IapItem("japan"),
			new IapItem("china"),
			new IapItem("stilllife"),
			new IapItem("famouspaintings2"),
			new IapItem("majestic2"),
			new IapItem("usa3"),
			new IapItem("gardening"),
			new IapItem("brazil"),
			new IapItem("animals2"),
			new IapItem("babyanimals"),
			new IapItem("sunsets"),
			new IapItem("food"),
			new IapItem("pets"),
			new IapItem("horses"),
			new IapItem("kids2"),
			new IapItem("easter"),
			new IapItem("colors2"),
			new IapItem("safari"),
			new IapItem("technology"),
			new IapItem("sealife"),
			new IapItem("cuteanimals"),
			new IapItem("iceland"),
			new IapItem("sports"),
			new IapItem("worldheritagesites"),
			new IapItem("spring"),
			new IapItem("halloween"),
			new IapItem("majestic"),
			new IapItem("adventure"),
			new IapItem("colors"),
			new IapItem("cats"),
			new IapItem("dogs"),
			new IapItem("sweets"),
			new IapItem("animals"),
			new IapItem("famouspaintings"),
			new IapItem("birds"),
			new IapItem("flowers"),
			new IapItem("winter"),
			new IapItem("asia"),
			new IapItem("usanorth"),
			new IapItem("usasouth"),
			new IapItem("tropical"),
			new IapItem("summer"),
			new IapItem("farming"),
			new IapItem("alaska"),
			new IapItem("autumn"),
			new IapItem("vintage"),
			new IapItem("cathedrals"),
			new IapItem("powernature"),
			new IapItem("worldwonders"),
			new IapItem("fruit"),
			new IapItem("kids"),
			new IapItem("beaches"),
			new IapItem("sailing"),
			new IapItem("ancient"),
			new IapItem("music"),
			new IapItem("space"),
			new IapItem("trains"),
			new IapItem("france"),
			new IapItem("germany"),
			new IapItem("castles"),
			new IapItem("england"),
			new IapItem("canada"),
			new IapItem("australia"),
			new IapItem("italy"),
			new IapItem("russia"),
			new IapItem("spain"),
			new IapItem("greece"),
			new IapItem("africa"),
			new IapItem("antiquities"),
			new IapItem("christmas"),
			new IapItem("paintings"),
			new IapItem("premium",true)
		};

        // When sales are enabled, each base item gets a ".sale" twin with the same prefix flag, so
        // a list of N ids becomes 2N; for example "premium" gains "premium.sale", which also uses
        // the iOS prefix.
        if (Globals.HasIapSalesItems())
        {
            // The count is captured before the loop because the loop appends to the same list;
            // testing listIapItems.Count instead would keep reaching the new sale items and never
            // end.
            int count = listIapItems.Count;
            for (int k=0; k<count; k++)
            {
                listIapItems.Add(new IapItem(listIapItems[k].ID + SALE_SUFFIX, listIapItems[k].UseIosPrefix));
            }
        }
    }

    /// <summary>
    /// Starts the store for the current platform once. A second call after success returns early,
    /// but after a failed start it runs again.
    /// </summary>
    public void Setup(NorvitiaPlatform platform)
	{
		try
		{
			// PC and Web builds have no store back end here, so no product is registered and
			// isInitialized stays false.
			if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web)
			{
				return;
			}
			if (isInitialized)
			{
				return;
			}
			// The Unity IAP configuration is filled for every item even on Google Play, where only
			// the Essential Kit branch below is used.
			ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (IapItem iapItem in listIapItems)
			{
				AddProductToBuilder(configurationBuilder, iapItem.ID, iapItem.UseIosPrefix);
			}
            // On Google Play the handlers are attached before InitializeStore so the completion,
            // transaction and restore events are not missed.
            if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay)
			{
                Globals.Log("BillingServices.IsAvailable(): " + VoxelBusters.EssentialKit.BillingServices.IsAvailable().ToString());
                VoxelBusters.EssentialKit.BillingServices.OnInitializeStoreComplete += OnInitializeStoreComplete;
				VoxelBusters.EssentialKit.BillingServices.OnTransactionStateChange += OnTransactionStateChange;
				VoxelBusters.EssentialKit.BillingServices.OnRestorePurchasesComplete += OnRestorePurchasesComplete;
				// One Essential Kit definition per list entry, in the same order. The platform id
				// set pairs the Apple-style id, prefixed only when UseIosPrefix is set, with the
				// bare id, matching the ids AddProductToBuilder gives Unity IAP.
				VoxelBusters.EssentialKit.BillingProductDefinition[] array = new VoxelBusters.EssentialKit.BillingProductDefinition[listIapItems.Count];
                for (int k=0; k<listIapItems.Count; k++)
                {
                    IapItem ii = listIapItems[k];
					array[k] = new VoxelBusters.EssentialKit.BillingProductDefinition(ii.ID, ii.ID, new VoxelBusters.CoreLibrary.RuntimePlatformConstantSet((ii.UseIosPrefix ? "com.norvitia.ios.jigsawpuzzleepic." : "") + ii.ID, null, ii.ID), VoxelBusters.EssentialKit.BillingProductType.NonConsumable, null, null, null, null, null);
				}
				VoxelBusters.EssentialKit.BillingServices.InitializeStore(array);
			}
			else
			{
				// For the other store platforms this object receives the Unity IAP callbacks:
				// OnInitialized, OnInitializeFailed, ProcessPurchase and OnPurchaseFailed.
				UnityPurchasing.Initialize(this, configurationBuilder);
			}
		}
		catch (Exception)
		{
		}
	}
    
	/// <summary>
	/// Maps one logical id to its id in each store. For "lakes4", Google Play gets "lakes4", Amazon
	/// gets the Android prefix plus "lakes4", the App Store gets "lakes4" as is (or the iOS prefix
	/// plus it when useIosPrefix is true) and the Mac App Store gets the Mac pack prefix plus
	/// "lakes4".
	/// </summary>
	private void AddProductToBuilder(ConfigurationBuilder builder, string id, bool useIosPrefix=false)
	{
		builder.AddProduct(id, ProductType.NonConsumable, new IDs
		{
			{
				id,
				new string[]
				{
					"GooglePlay"
				}
			},
			{
				"com.norvitia.android.jigsawpuzzleepic." + id,
				new string[]
				{
					"AmazonApps"
				}
			},
			{
				(useIosPrefix ? "com.norvitia.ios.jigsawpuzzleepic." : "") + id,
				new string[]
				{
					"AppleAppStore"
				}
			},
			{
				"com.norvitia.mac.jigsawpuzzleepic.pack." + id,
				new string[]
				{
					"MacAppStore"
				}
			}
		});
	}

	/// <summary>
	/// Essential Kit completion handler. On success it marks the store ready, fills pack prices and
	/// starts a silent restore, so items already owned get unlocked without the user asking.
	/// </summary>
	private void OnInitializeStoreComplete(VoxelBusters.EssentialKit.BillingServicesInitializeStoreResult result, VoxelBusters.CoreLibrary.Error error)
    {
		if (error == null)
		{
			isInitialized = true;
			VoxelBusters.EssentialKit.IBillingProduct[] products = result.Products;
			Globals.Log("Store initialized successfully.");
			Globals.Log("Total products fetched: " + products.Length.ToString());
			UpdatePricesVoxelBustersBilling();
            // This handler is attached only in Setup's Google Play branch, so the restore starts
            // after every successful initialization there.
            if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay)
            {
                Globals.Log("Starting BillingServices.RestorePurchases.");
                VoxelBusters.EssentialKit.BillingServices.RestorePurchases();
            }
        }
		else
		{
			initFailedError = error;
			Globals.Log("Store initialization failed with error. Error: " + ((error != null) ? error.ToString() : null));
		}
		// Invalid ids are logged on both the success and the error path, to show which registered
		// products the store did not recognise.
		string[] invalidProductIds = result.InvalidProductIds;
		Globals.Log("Total invalid products: " + invalidProductIds.Length.ToString());
		if (invalidProductIds.Length != 0)
		{
			Globals.Log("Here are the invalid product ids:");
			for (int j = 0; j < invalidProductIds.Length; j++)
			{
				Globals.Log(string.Format("[{0}]: {1}", j, invalidProductIds[j]));
			}
		}
    }

	/// <summary>
	/// Handles Essential Kit purchase updates. Purchased and Failed states are acted on; any other
	/// state is skipped by the continue.
	/// </summary>
	private void OnTransactionStateChange(VoxelBusters.EssentialKit.BillingServicesTransactionStateChangeResult result)
	{

		// The value handed on as PurchaseSuccessful's flag is the inverse of this, so it is true
		// only when no user-started purchase is pending, that is, when the store delivered the
		// transaction on its own.
		bool restoring = customerRequestedPurchase;
		foreach (VoxelBusters.EssentialKit.IBillingTransaction billingTransaction in result.Transactions)
		{
			if (billingTransaction.TransactionState == VoxelBusters.EssentialKit.BillingTransactionState.Purchased)
			{
                Globals.Log(string.Format("Buy product with id:{0} finished successfully.", billingTransaction.Payment.ProductId));
                didUnlockPurchase = true;
				PurchaseSuccessful(!restoring, billingTransaction.Payment.ProductId);
			}
			else
			{
				if (billingTransaction.TransactionState != VoxelBusters.EssentialKit.BillingTransactionState.Failed)
				{
					continue;
				}
				Globals.Log(string.Format("Buy product with id:{0} failed with error. Error: {1}", billingTransaction.Payment.ProductId, billingTransaction.Error));
				// Both this branch and the "ITEM_ALREADY_OWNED" branch below return, so any later
				// transactions in the same batch are not handled in this call.
				if(billingTransaction.Error.Description == "USER_CANCELED")
                {
					FinishPurchase();
                    return;
                }
                else
                {
					// A purchase refused because the item is already owned is treated as a
					// success, so the pack unlocks exactly as it would after a real purchase.
					if (billingTransaction.Error.Description == "ITEM_ALREADY_OWNED")
                    {
                        didUnlockPurchase = true;
                        PurchaseSuccessful(!restoring, billingTransaction.Payment.ProductId);
                        return;
					}
                    // The failure message appears only for a purchase the user started; a
                    // background failure just ends the purchase state quietly.
                    if (customerRequestedPurchase)
                    {
                        string message =  " " + billingTransaction.Error.Description;
                        SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("PURCHASE FAILED", "") + message, Globals.textManager.GetText("OK", ""), "", "", ClosedMessageBox);
                    }

					FinishPurchase();
                }
			}
		}
	}

	/// <summary>
	/// Finishes the restore that OnInitializeStoreComplete starts on Google Play. Each returned
	/// transaction is matched to its pack after lower-casing and stripping ".sale", so
	/// "Lakes4.sale" and "lakes4" unlock the same pack.
	/// </summary>
	private void OnRestorePurchasesComplete(VoxelBusters.EssentialKit.BillingServicesRestorePurchasesResult result, VoxelBusters.CoreLibrary.Error error)
	{
		if (error == null)
		{
			VoxelBusters.EssentialKit.IBillingTransaction[] transactions = result.Transactions;
			Globals.Log("Request to restore purchases finished successfully.");
			Globals.Log("Total restored products: " + transactions.Length.ToString());
			for (int j = 0; j < transactions.Length; j++)
			{
				VoxelBusters.EssentialKit.IBillingTransaction transaction = transactions[j];
                if (transaction != null)
                {
                    string productId = transaction.Payment.ProductId.ToLower();
                    if(productId.EndsWith(SALE_SUFFIX))
                    {
                        productId = productId.Replace(SALE_SUFFIX, "");
                    }
                    PackDataGroup pdg = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList(productId);
                    // A pack is unlocked only when its receipt verified as Valid and it is not yet
                    // bought, or when it was bought and later revoked; owned packs are left alone,
                    // so running the restore again does no harm.
                    if (transaction.ReceiptVerificationState == VoxelBusters.EssentialKit.BillingReceiptVerificationState.Valid && pdg != null)
				    {
					    if (!pdg.IsBought || pdg.IsRevoked)
					    {
                            SceneMain.Instance.TheBuyBehaviour.PurchasedPack(pdg,true);
					    }
				    }
                }
				
			}
            // After all transactions are applied, the pack list is refreshed and both save stores
            // are written, so restored packs persist even if no pack changed.
            if (SceneMain.Instance.ThePacksBehaviour != null)
            {
                SceneMain.Instance.ThePacksBehaviour.UpdateAvailablePacks();
            }
            if (Globals.saveManager != null)
            {
                Globals.saveManager.Save(false, true);
            }
            PlayerPrefs.Save();
        }
		else
		{
			Globals.Log("Request to restore purchases failed with error. Error: " + ((error != null) ? error.ToString() : null));
		}
	}

	/// <summary>
	/// Always reports that no platform receipt validator is available.
	/// </summary>
	public bool HasPlatformValidator()
    {
		return false;
    }

    /// <summary>
    /// Starts buying the given store id on the active back end and sets customerRequestedPurchase
    /// first, so the result callbacks treat it as user-started.
    /// </summary>
    public void BuyItem(string id)
    {
        if (isInitialized)
        {
            if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay)
            {
                customerRequestedPurchase = true;
                VoxelBusters.EssentialKit.BillingServices.BuyProduct(id, 1);
            }
            else
            {
                StandaloneChecks();
                customerRequestedPurchase = true;
                controller.InitiatePurchase(id);
            }
            return;
        }
        // The store is not ready: the purchase state is cleared and a failure message is shown.
        // The extra hint appears on Google Play, or elsewhere when Unity IAP reported
        // PurchasingUnavailable.
        string text = "";
        if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay)
        {
            text = " Check that your Play Store account is working, your Google payment/billing is correct, and that purchases are not disabled in Settings.";
        }
        else
        {
            if (initFailedReason == InitializationFailureReason.PurchasingUnavailable)
            {
                text = " Check that your App Store account is working, your payment/billing is correct, and that purchases are not disabled in Settings.";
            }
        }
        FinishPurchase();
        SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("purchase failed", "") + text, Globals.textManager.GetText("OK", ""), "", "", ClosedMessageBox);
    }

    /// <summary>
    /// A user restore runs only on iOS and the Mac App Store once Unity IAP is ready. Any other
    /// platform, Google Play included even when initialized, falls through to the "restore failed"
    /// message.
    /// </summary>
    public void RestoreItems()
    {
        if (isInitialized)
        {
            if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore)
            {
                StandaloneChecks();
                // didUnlockPurchase is cleared first, so after the restore it reflects only packs
                // unlocked by this run through ProcessPurchase.
                didUnlockPurchase = false;
                customerRequestedRestore = true;
                appleExtensions.RestoreTransactions(OnAppleRestoreTransactions);
                return;
            }
        }
        string text = "";
        if (initFailedReason == InitializationFailureReason.PurchasingUnavailable)
        {
            text = " Check that your App Store account is working, your payment/billing is correct, and that purchases are not disabled in Settings.";
        }
        FinishPurchase();
        SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("restore failed", "") + text, Globals.textManager.GetText("OK", ""), "", "", ClosedMessageBox);
    }

	/// <summary>
	/// Has no body; BuyItem and RestoreItems call it before their Unity IAP calls, and it currently
	/// has no effect.
	/// </summary>
	public void StandaloneChecks()
    {
    }

	/// <summary>
	/// Callback passed to every message box in this class; it does nothing with the result.
	/// </summary>
	public void ClosedMessageBox(MessageBoxBehaviour.MSGBOX_RESULT result)
    {
    }

    /// <summary>
    /// Copies Essential Kit prices into the matching PackDataGroup: sale ids fill the sale fields
    /// and base ids fill the normal ones. It returns without changes until the store is ready and
    /// the scene's packs behaviour exists.
    /// </summary>
    public void UpdatePricesVoxelBustersBilling()
    {
        if (isInitialized && SceneMain.Instance!=null && SceneMain.Instance.ThePacksBehaviour!=null)
        {
            foreach (VoxelBusters.EssentialKit.IBillingProduct validProduct in VoxelBusters.EssentialKit.BillingServices.Products)
            {
                if (validProduct != null)
                {
                    bool isSaleItem = false;
                    string productId = validProduct.Id.ToLower();
                    if(productId.EndsWith(SALE_SUFFIX))
                    {
                        isSaleItem = true;
                        productId = productId.Replace(SALE_SUFFIX, "");
                    }
                    PackDataGroup pdg = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList(productId);
                    if (pdg!=null)
                    {
                        if(isSaleItem)
                        {
                            // The price string is parsed into the pack's decimal field. When
                            // parsing fails, TryParse writes zero, and the Google Play check below
                            // then treats the pack as free.
                            decimal.TryParse(validProduct.Price, out pdg.PriceSaleDecimal);
                        }
                        else
                        {
                            decimal.TryParse(validProduct.Price, out pdg.PriceDecimal);
                        }                        
                    }
                    // On Google Play, a pack whose base price is zero has its MarkGroup cleared,
                    // and NumFreePacks is raised once for each base product handled this way in a
                    // call. Example: base "lakes4" at 0 adds one, while "lakes4.sale" only clears
                    // the mark, and only when the base price is already zero.
                    if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay && pdg != null && pdg.PriceDecimal == decimal.Zero)
                    {
                        pdg.MarkGroup = "";
                        if(!isSaleItem)
                        {
                            Globals.NumFreePacks++;
                        }                        
                    }
                    if (isSaleItem)
                    {
                        if (pdg != null && !string.IsNullOrEmpty(validProduct.LocalizedPrice))
                        {
                            // Trailing zero cents are cut for display, so "$1.00" becomes "$1" and
                            // "1,00 €" becomes "1 €"; a price such as "$1.99" is left unchanged.
                            pdg.PriceSale = validProduct.LocalizedPrice.Replace(",00", "").Replace(".00", "");
                        }
                    }
                    else
                    {
                        if (pdg != null && !string.IsNullOrEmpty(validProduct.LocalizedPrice))
                        {
                            pdg.Price = validProduct.LocalizedPrice.Replace(",00", "").Replace(".00", "");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same mapping as UpdatePricesVoxelBustersBilling, but it reads prices from Unity IAP product
    /// metadata, which already gives a decimal, so no parsing is needed.
    /// </summary>
    public void UpdatePricesUnityIAP()
    {
        if (isInitialized && SceneMain.Instance != null && SceneMain.Instance.ThePacksBehaviour != null)
        {
            foreach (Product validProduct in controller.products.all)
            {
                if (validProduct != null)
                {
                    bool isSaleItem = false;
                    string productId = validProduct.definition.id.ToLower();
                    if (productId.EndsWith(SALE_SUFFIX))
                    {
                        isSaleItem = true;
                        productId = productId.Replace(SALE_SUFFIX, "");
                    }
                    PackDataGroup pdg = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList(productId);
                    if (pdg != null)
                    {
                        if (isSaleItem)
                        {
                            pdg.PriceSaleDecimal = validProduct.metadata.localizedPrice;
                        }
                        else
                        {
                            pdg.PriceDecimal = validProduct.metadata.localizedPrice;
                        }                        
                    }
                    if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay && pdg!=null && pdg.PriceDecimal == decimal.Zero)
                    {
                        pdg.MarkGroup = "";
                        if (!isSaleItem)
                        {
                            Globals.NumFreePacks++;
                        }                        
                    }
                    if (isSaleItem)
                    {
                        if (pdg != null && !string.IsNullOrEmpty(validProduct.metadata.localizedPriceString))
                        {
                            pdg.PriceSale = validProduct.metadata.localizedPriceString.Replace(",00", "").Replace(".00", "");
                        }
                    }
                    else
                    {
                        if (pdg != null && !string.IsNullOrEmpty(validProduct.metadata.localizedPriceString))
                        {
                            pdg.Price = validProduct.metadata.localizedPriceString.Replace(",00", "").Replace(".00", "");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlocks every pack whose Unity IAP product has a receipt and which is not bought or is
    /// revoked. OnInitialized runs it after the price update, and OnAppleRestoreTransactions runs
    /// it after a successful restore.
    /// </summary>
    public void UpdatePurchasedItemsUnityIAP()
    {
        if (isInitialized && SceneMain.Instance != null && SceneMain.Instance.ThePacksBehaviour != null)
        {
            foreach (Product validProduct in controller.products.all)
            {
                if (validProduct != null)
                {
                    string productId = validProduct.definition.id.ToLower();
                    if(productId.EndsWith(SALE_SUFFIX))
                    {
                        productId = productId.Replace(SALE_SUFFIX, "");
                    }
                    PackDataGroup pdg = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList(productId);
                    if (validProduct.hasReceipt && pdg!=null)
                    {
                        if (!pdg.IsBought || pdg.IsRevoked)
                        {
                            SceneMain.Instance.TheBuyBehaviour.PurchasedPack(pdg, true, true);
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Ends any purchase or restore in progress: it clears customerRequestedPurchase and, when the
	/// scene exists, tells the buy behaviour to close its purchase flow. Every success, failure and
	/// cancel path ends here.
	/// </summary>
	public void FinishPurchase()
    {
        customerRequestedPurchase = false;
        if (SceneMain.Instance != null && SceneMain.Instance.TheBuyBehaviour != null)
        {
            SceneMain.Instance.TheBuyBehaviour.FinishThePurchase();
        }
    }

    /// <summary>
    /// Completion of a user restore on Apple stores. On success it applies receipts, then shows
    /// "restore complete" if ProcessPurchase unlocked something during the restore, or "restore
    /// none" otherwise.
    /// </summary>
    private void OnAppleRestoreTransactions(bool result, string message)
    {
        if (result)
        {
            Debug.Log("Apple: Transactions restored.");
            UpdatePurchasedItemsUnityIAP();
            if (customerRequestedRestore)
            {
                SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText(didUnlockPurchase ? "restore complete" : "restore none", ""), Globals.textManager.GetText("OK", ""), "", "", ClosedMessageBox);
            }
        }
        else
        {
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("restore failed", ""), Globals.textManager.GetText("OK", ""), "", "", ClosedMessageBox);
        }
        // Both flags are cleared on success and failure alike, so a later purchase callback is not
        // mistaken for part of this restore.
        customerRequestedRestore = false;
        FinishPurchase();
    }

    /// <summary>
    /// Hands a finished transaction to the buy behaviour, setting purchasingId before
    /// PurchaseWasSuccessful so the behaviour has the id when it is notified. FinishPurchase runs
    /// even when no scene exists.
    /// </summary>
    public void PurchaseSuccessful(bool restoring, string purchaseId)
	{
		if(SceneMain.Instance != null && SceneMain.Instance.TheBuyBehaviour != null)
        {
            SceneMain.Instance.TheBuyBehaviour.purchasingId = purchaseId;
            SceneMain.Instance.TheBuyBehaviour.PurchaseWasSuccessful(restoring);
		}
		FinishPurchase();
	}

    /// <summary>
    /// Unity IAP success callback. It stores the controller and extensions before marking the store
    /// ready, then updates prices before ownership so packs are priced when the unlocks run.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		this.controller = controller;
		isInitialized = true;
		transactionHistoryExtensions = extensions.GetExtension<ITransactionHistoryExtensions>();
		appleExtensions = extensions.GetExtension<IAppleExtensions>();
		// Deferred Apple purchases are sent to OnDeferred, which only logs them.
		appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
		UpdatePricesUnityIAP();
		UpdatePurchasedItemsUnityIAP();
    }

	/// <summary>
	/// Both overloads only record the reason; isInitialized stays false, so BuyItem and
	/// RestoreItems later show the failure message with a hint when the reason is
	/// PurchasingUnavailable.
	/// </summary>
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		initFailedReason = error;
	}

	public void OnInitializeFailed(InitializationFailureReason error, string message)
	{
        initFailedReason = error;
        Globals.Log("IAP.OnInitializeFailed: " + error.ToString() + " - " + message);
    }

    /// <summary>
    /// Called by Unity IAP for each purchased or restored transaction. Returning Complete tells
    /// Unity IAP the transaction is finished, so it is not delivered again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
        // As in OnTransactionStateChange, the value passed on is true only when no user-started
        // purchase is pending, as with transactions replayed during a restore.
        bool restoring = customerRequestedPurchase;
		Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
		didUnlockPurchase = true;
		PurchaseSuccessful(!restoring, e.purchasedProduct.definition.id);
		return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Forwards the newer failure description to the reason-based overload, so both report failures
    /// the same way.
    /// </summary>
    public void OnPurchaseFailed(UnityEngine.Purchasing.Product i, PurchaseFailureDescription p)
    {
        OnPurchaseFailed(i, p.reason);
    }

    public void OnPurchaseFailed(UnityEngine.Purchasing.Product i, PurchaseFailureReason p)
    {
        Debug.Log("Purchase failed, store specific error code: "+ transactionHistoryExtensions.GetLastStoreSpecificPurchaseErrorCode());
		// A user cancel closes the purchase state without a message; other reasons show a message
		// only when the user started the purchase.
		if (p == PurchaseFailureReason.UserCancelled)
		{
			Debug.Log("Purchase cancelled: " + i.definition.id);
			FinishPurchase();
		}
		else
        {
            Debug.Log("Purchase failed: " + i.definition.id + ", " + p.ToString());
            if (customerRequestedPurchase)
            {
                string message =  " " + p.ToString();
                SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("PURCHASE FAILED", "") + message, Globals.textManager.GetText("OK", ""), "", "", ClosedMessageBox);
            }
            FinishPurchase();
        }
	}

	/// <summary>
	/// Only logs. It leaves customerRequestedPurchase set, so the purchase flow stays open until
	/// ProcessPurchase or OnPurchaseFailed reports the final result.
	/// </summary>
	private void OnDeferred(UnityEngine.Purchasing.Product item)
	{
		Debug.Log("Purchase deferred: " + item.definition.id);
	}
}
