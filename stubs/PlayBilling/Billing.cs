// Stand-in for Play Billing (Android.BillingClient.Api): the service connects, knows the products
// asked for, and answers unpaid: no purchase history, and every purchase flow ends cancelled by
// the player with no purchase. It hands out no purchase token, so no acknowledgement succeeds.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Android.BillingClient.Api
{
    public enum BillingResponseCode
    {
        Ok = 0,
        UserCancelled = 1,
        ItemAlreadyOwned = 7,
        ItemNotOwned = 8
    }

    public class BillingResult : Java.Lang.Object
    {
        internal BillingResult(BillingResponseCode responseCode)
        {
            ResponseCode = responseCode;
        }

        public BillingResponseCode ResponseCode { get; }
    }

    public interface IBillingClientStateListener
    {
        void OnBillingSetupFinished(BillingResult billingResult);

        void OnBillingServiceDisconnected();
    }

    public interface IPurchasesUpdatedListener
    {
        void OnPurchasesUpdated(BillingResult billingResult, IList<Purchase> purchases);
    }

    public interface IAcknowledgePurchaseResponseListener
    {
        void OnAcknowledgePurchaseResponse(BillingResult billingResult);
    }

    public class Purchase : Java.Lang.Object
    {
        private Purchase()
        {
        }

        public bool IsAcknowledged { get; }

        public string PurchaseToken { get; }
    }

    public class PurchaseHistoryRecord : Java.Lang.Object
    {
        private PurchaseHistoryRecord()
        {
        }

        public string Sku { get; }
    }

    public class SkuDetails : Java.Lang.Object
    {
        internal SkuDetails(string sku)
        {
            Sku = sku;
        }

        public string Sku { get; }
    }

    public class QueryPurchaseHistoryResult
    {
        internal QueryPurchaseHistoryResult(BillingResult result, IList<PurchaseHistoryRecord> purchaseHistoryRecords)
        {
            Result = result;
            PurchaseHistoryRecords = purchaseHistoryRecords;
        }

        public BillingResult Result { get; }

        public IList<PurchaseHistoryRecord> PurchaseHistoryRecords { get; }
    }

    public class QuerySkuDetailsResult
    {
        internal QuerySkuDetailsResult(BillingResult result, IList<SkuDetails> skuDetails)
        {
            Result = result;
            SkuDetails = skuDetails;
        }

        public BillingResult Result { get; }

        public IList<SkuDetails> SkuDetails { get; }
    }

    public class SkuDetailsParams : Java.Lang.Object
    {
        internal IList<string> Skus { get; private set; } = new List<string>();

        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public class Builder : Java.Lang.Object
        {
            private readonly SkuDetailsParams _params = new SkuDetailsParams();

            public Builder SetSkusList(IList<string> skusList)
            {
                _params.Skus = skusList;
                return this;
            }

            public Builder SetType(string type)
            {
                return this;
            }

            public SkuDetailsParams Build()
            {
                return _params;
            }
        }
    }

    public class BillingFlowParams : Java.Lang.Object
    {
        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public class Builder : Java.Lang.Object
        {
            public Builder SetSkuDetails(SkuDetails skuDetails)
            {
                return this;
            }

            public BillingFlowParams Build()
            {
                return new BillingFlowParams();
            }
        }
    }

    public class AcknowledgePurchaseParams : Java.Lang.Object
    {
        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public class Builder : Java.Lang.Object
        {
            public Builder SetPurchaseToken(string purchaseToken)
            {
                return this;
            }

            public AcknowledgePurchaseParams Build()
            {
                return new AcknowledgePurchaseParams();
            }
        }
    }

    public class BillingClient : Java.Lang.Object
    {
        private readonly IPurchasesUpdatedListener _purchasesUpdatedListener;

        private BillingClient(IPurchasesUpdatedListener purchasesUpdatedListener)
        {
            _purchasesUpdatedListener = purchasesUpdatedListener;
        }

        public bool IsReady { get; private set; }

        public static Builder NewBuilder(Context context)
        {
            return new Builder();
        }

        public void StartConnection(IBillingClientStateListener listener)
        {
            IsReady = true;
            // The setup result arrives synchronously inside StartConnection here, whereas Play
            // Billing reports it later on the listener; this stub never calls
            // OnBillingServiceDisconnected.
            listener.OnBillingSetupFinished(new BillingResult(BillingResponseCode.Ok));
        }

        public void EndConnection()
        {
            IsReady = false;
        }

        /// <summary>
        /// The flow opens, and the player leaves it without paying.
        /// </summary>
        public BillingResult LaunchBillingFlow(Activity activity, BillingFlowParams billingFlowParams)
        {
            // The listener hears UserCancelled with a null list before LaunchBillingFlow returns,
            // whereas Play Billing shows its purchase screen and reports the outcome later.
            _purchasesUpdatedListener?.OnPurchasesUpdated(new BillingResult(BillingResponseCode.UserCancelled), null);
            return new BillingResult(BillingResponseCode.Ok);
        }

        public void AcknowledgePurchase(AcknowledgePurchaseParams acknowledgePurchaseParams, IAcknowledgePurchaseResponseListener listener)
        {
            // The token is ignored and every acknowledgement answers ItemNotOwned, unlike Play
            // Billing, which looks the token up.
            listener.OnAcknowledgePurchaseResponse(new BillingResult(BillingResponseCode.ItemNotOwned));
        }

        public Task<QueryPurchaseHistoryResult> QueryPurchaseHistoryAsync(string skuType)
        {
            return Task.FromResult(new QueryPurchaseHistoryResult(new BillingResult(BillingResponseCode.Ok), new List<PurchaseHistoryRecord>()));
        }

        public Task<QuerySkuDetailsResult> QuerySkuDetailsAsync(SkuDetailsParams skuDetailsParams)
        {
            List<SkuDetails> skuDetails = new List<SkuDetails>();
            foreach (string sku in skuDetailsParams.Skus)
            {
                // Each requested SKU gets details holding only its name, whereas Play Billing
                // returns only products set up for the app.
                skuDetails.Add(new SkuDetails(sku));
            }
            return Task.FromResult(new QuerySkuDetailsResult(new BillingResult(BillingResponseCode.Ok), skuDetails));
        }

        public static class SkuType
        {
            public const string Inapp = "inapp";
        }

        public class Builder : Java.Lang.Object
        {
            private IPurchasesUpdatedListener _listener;

            public Builder EnablePendingPurchases()
            {
                return this;
            }

            public Builder SetListener(IPurchasesUpdatedListener listener)
            {
                _listener = listener;
                return this;
            }

            public BillingClient Build()
            {
                return new BillingClient(_listener);
            }
        }
    }
}
