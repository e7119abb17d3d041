// Stands in for VoxelBusters Essential Kit's billing (VoxelBusters.EssentialKit.BillingServices), the Google Play
// store route of src/NorvitiaIapSystem.cs. This is a billing stand-in that answers unpaid: the store is not
// available on this device, so initialization reports that error, a purchase ends in a Failed transaction and a
// restore finds nothing. Nothing ever reports a purchase as made.
using System;
using VoxelBusters.CoreLibrary;

namespace VoxelBusters.EssentialKit
{
    public enum BillingProductType { Consumable, NonConsumable, Subscription }

    public enum BillingTransactionState { Purchasing, Purchased, Failed }

    public enum BillingReceiptVerificationState { NotChecked, Valid, Invalid }

    public class BillingProductDefinition
    {
        /// <summary>No store is asked for the products, so the stand-in keeps none of this.</summary>
        public BillingProductDefinition(string id, string platformId, RuntimePlatformConstantSet platformIdOverrides,
            BillingProductType productType, string title, string description, object extra1, object extra2, object extra3)
        {
        }
    }

    public interface IBillingProduct
    {
        string Id { get; }
        string Price { get; }
        string LocalizedPrice { get; }
    }

    public interface IBillingPayment
    {
        string ProductId { get; }
    }

    public interface IBillingTransaction
    {
        BillingTransactionState TransactionState { get; }
        IBillingPayment Payment { get; }
        Error Error { get; }
        BillingReceiptVerificationState ReceiptVerificationState { get; }
    }

    public class BillingServicesInitializeStoreResult
    {
        public IBillingProduct[] Products { get; }
        public string[] InvalidProductIds { get; }

        public BillingServicesInitializeStoreResult(IBillingProduct[] products, string[] invalidProductIds)
        {
            Products = products;
            InvalidProductIds = invalidProductIds;
        }
    }

    public class BillingServicesTransactionStateChangeResult
    {
        public IBillingTransaction[] Transactions { get; }

        public BillingServicesTransactionStateChangeResult(IBillingTransaction[] transactions)
        {
            Transactions = transactions;
        }
    }

    public class BillingServicesRestorePurchasesResult
    {
        public IBillingTransaction[] Transactions { get; }

        public BillingServicesRestorePurchasesResult(IBillingTransaction[] transactions)
        {
            Transactions = transactions;
        }
    }

    public static class BillingServices
    {
        private const string NotAvailable = "Billing services are not available on this device.";

        public static event EventCallback<BillingServicesInitializeStoreResult> OnInitializeStoreComplete;
        public static event Callback<BillingServicesTransactionStateChangeResult> OnTransactionStateChange;
        public static event EventCallback<BillingServicesRestorePurchasesResult> OnRestorePurchasesComplete;

        /// <summary>No product is ever fetched from a store.</summary>
        public static IBillingProduct[] Products { get; } = Array.Empty<IBillingProduct>();

        public static bool IsAvailable()
        {
            return false;
        }

        public static void InitializeStore(BillingProductDefinition[] productDefinitions)
        {
            OnInitializeStoreComplete?.Invoke(new BillingServicesInitializeStoreResult(Products, Array.Empty<string>()), new Error(NotAvailable));
        }

        public static void BuyProduct(string productId, int quantity)
        {
            var failed = new Transaction(new Payment(productId), new Error(NotAvailable));
            OnTransactionStateChange?.Invoke(new BillingServicesTransactionStateChangeResult(new IBillingTransaction[] { failed }));
        }

        public static void RestorePurchases()
        {
            OnRestorePurchasesComplete?.Invoke(new BillingServicesRestorePurchasesResult(Array.Empty<IBillingTransaction>()), new Error(NotAvailable));
        }

        private class Payment : IBillingPayment
        {
            public string ProductId { get; }

            public Payment(string productId)
            {
                ProductId = productId;
            }
        }

        /// <summary>A purchase that did not go through.</summary>
        private class Transaction : IBillingTransaction
        {
            public BillingTransactionState TransactionState => BillingTransactionState.Failed;
            public IBillingPayment Payment { get; }
            public Error Error { get; }
            public BillingReceiptVerificationState ReceiptVerificationState => BillingReceiptVerificationState.NotChecked;

            public Transaction(IBillingPayment payment, Error error)
            {
                Payment = payment;
                Error = error;
            }
        }
    }
}
