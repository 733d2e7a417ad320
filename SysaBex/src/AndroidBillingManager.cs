/*
 * Google Play Billing client for one in-app product that removes ads. Connect builds the client,
 * registers this object as the purchase listener and starts the connection; OnBillingSetupFinished
 * then checks purchase history and caches the product's SKU details. PurchaseDisableAds launches
 * the purchase flow, whose outcome arrives in OnPurchasesUpdated, and unacknowledged purchases are
 * acknowledged, finishing in OnAcknowledgePurchaseResponse. Success reports reach listeners
 * through DisableAdsPurchaseCompleted, and _connectionStatus decides when a reconnect is
 * attempted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.BillingClient.Api;
using Android.Content;
using Android.Runtime;

namespace SysaBex
{
    //https://github.com/android/play-billing-samples/blob/main/TrivialDriveKotlin/app/src/main/java/com/example/billingmodule/billing/PurchaseListenerHelper.kt
    public class AndroidBillingManager : Java.Lang.Object,
        IBillingClientStateListener, IPurchasesUpdatedListener, IAcknowledgePurchaseResponseListener
    {
        /// <summary>
        /// Compared against purchase history SKUs and used as the only SKU in the details query.
        /// </summary>
        private const string DisableAdsProductID = "warkandwimble_disableads";
        /// <summary>
        /// Set to Connecting by Connect, to Connected on successful setup, and to Disconnected on
        /// failed setup or when the service drops.
        /// </summary>
        ConnectionStatus _connectionStatus;
        /// <summary>
        /// Null until Connect runs, so Connect must run, directly or through EnsureConnection,
        /// before any query or purchase.
        /// </summary>
        BillingClient _billingClient;
        Activity _activity;
        SkuDetails _disableAdsSkuDetails;
        /// <summary>
        /// True means ads should be turned off; it can be raised several times, from history, from
        /// an owned item or from an acknowledgement.
        /// </summary>
        public event EventHandler<bool> DisableAdsPurchaseCompleted;

        public AndroidBillingManager(Activity activity)
        {
            _activity = activity;
        }

        public void EnsureConnection()
        {
            // Skips the Connecting state, so an in-flight connection is not replaced by a new
            // client.
            if (_connectionStatus == ConnectionStatus.Disconnected)
                Connect();
        }

        /// <summary>
        /// Called when the setup completed
        /// </summary>
        /// <param name="billingResult"></param>
        public void OnBillingSetupFinished(BillingResult billingResult)
        {
            if (billingResult.ResponseCode == BillingResponseCode.Ok)
            {
                _connectionStatus = ConnectionStatus.Connected;
                // Both tasks start without being awaited, so they run side by side after this
                // callback returns.
                FindIfAreAdsPurchasedAsync();
                GetDisableAdsSkuDetailsAsync();
            }
            else
            {
                _connectionStatus = ConnectionStatus.Disconnected;
            }
        }

        private async Task FindIfAreAdsPurchasedAsync()
        {
            Console.WriteLine("Finding if Disable Ads is Purchased");

            //Querying purchase history to find if the product has already been bought
            QueryPurchaseHistoryResult purchaseHistoryResult = await _billingClient.QueryPurchaseHistoryAsync(BillingClient.SkuType.Inapp);
            if (purchaseHistoryResult.Result.ResponseCode == BillingResponseCode.Ok)
            {
                // Every matching record raises the event, so one product bought once still leads
                // to one call per record.
                for (int i = 0; i < purchaseHistoryResult.PurchaseHistoryRecords.Count; i++)
                {
                    PurchaseHistoryRecord purchaseHistoryRecord = purchaseHistoryResult.PurchaseHistoryRecords[i];
                    Console.WriteLine("Purchase History: " + purchaseHistoryRecord.Sku);
                    if (purchaseHistoryRecord.Sku == DisableAdsProductID)
                    {
                        Console.WriteLine("Disabling Ads");
                        DisableAdsPurchaseCompleted?.Invoke(this, true);
                    }
                }
            }
        }

        private async Task GetDisableAdsSkuDetailsAsync()
        {
            EnsureConnection();

            SkuDetailsParams.Builder skuDetailsParams = SkuDetailsParams.NewBuilder();
            skuDetailsParams
                .SetSkusList(new List<string>() { DisableAdsProductID })
                .SetType(BillingClient.SkuType.Inapp);

            QuerySkuDetailsResult querySkuDetailsResult = await _billingClient.QuerySkuDetailsAsync(skuDetailsParams.Build());
            if (querySkuDetailsResult.Result.ResponseCode == BillingResponseCode.Ok)
            {
                // Only one SKU was requested, so the first entry is the ad-removal product.
                _disableAdsSkuDetails = querySkuDetailsResult.SkuDetails.First();
            }
        }

        public void KillAdsTest()
        {
            // Raises success directly, without any billing call.
            DisableAdsPurchaseCompleted?.Invoke(this, true);
        }

        /// <summary>
        /// async void, so callers cannot await it; the purchase result comes back later through
        /// OnPurchasesUpdated.
        /// </summary>
        public async void PurchaseDisableAds()
        {
            // Fetches the details on demand if setup had not cached them yet.
            if (_disableAdsSkuDetails == null)
                await GetDisableAdsSkuDetailsAsync();

            BillingFlowParams flowParams = BillingFlowParams.NewBuilder()
                .SetSkuDetails(_disableAdsSkuDetails)
                .Build();

            BillingResult result = _billingClient.LaunchBillingFlow(_activity, flowParams);
            // Already owning the product counts as a successful purchase.
            if (result.ResponseCode == BillingResponseCode.ItemAlreadyOwned)
            {
                DisableAdsPurchaseCompleted?.Invoke(this, true);
            } 
            else if (result.ResponseCode != BillingResponseCode.Ok)
            {
                // Shows the raw response code name to the user.
                Android.Widget.Toast.MakeText(Application.Context, result.ResponseCode.ToString(), Android.Widget.ToastLength.Long).Show();
                // Reconnects only when the client reports it is not ready.
                if (!_billingClient.IsReady)
                {
                    Console.WriteLine("PurchaseDisableAds Billing Client Not ready");
                    EnsureConnection();
                }
            }
        }

        /// <summary>
        /// Called when the billing client can't connect anymore. Will try a reconnect on the next billing action.
        /// </summary>
        public void OnBillingServiceDisconnected()
        {
            _connectionStatus = ConnectionStatus.Disconnected;
        }

        public void OnPurchasesUpdated(BillingResult billingResult, IList<Purchase> purchases)
        {
            // Same rule as in PurchaseDisableAds: an owned item disables ads.
            if (billingResult.ResponseCode == BillingResponseCode.ItemAlreadyOwned)
            {
                DisableAdsPurchaseCompleted?.Invoke(this, true);
            }
            else if (billingResult.ResponseCode == BillingResponseCode.Ok)
            {
                // Success is not reported here; it comes from OnAcknowledgePurchaseResponse once
                // each unacknowledged purchase is acknowledged, and purchases already acknowledged
                // raise nothing.
                for (int i = 0; i < purchases.Count; i++)
                {
                    Purchase purchase = purchases[i];
                    if (!purchase.IsAcknowledged)
                    {
                        EnsureConnection();
                        AcknowledgePurchaseParams acknowledgePurchaseParams = AcknowledgePurchaseParams.NewBuilder()
                            .SetPurchaseToken(purchase.PurchaseToken)
                            .Build();
                        _billingClient.AcknowledgePurchase(acknowledgePurchaseParams, this);
                    }
                }
            }
            else
            {
                // Any other code, such as a cancelled purchase, reports false.
                DisableAdsPurchaseCompleted?.Invoke(this, false);
            }
        }

        /// <summary>
        /// Called when Google Play acknowledges the purchase.
        /// </summary>
        /// <param name="billingResult"></param>
        public void OnAcknowledgePurchaseResponse(BillingResult billingResult)
        {
            if (billingResult.ResponseCode == BillingResponseCode.Ok)
            {
                Console.WriteLine("Disabling Ads");
                DisableAdsPurchaseCompleted?.Invoke(this, true);
            }
        }

        public void Connect()
        {
            Console.WriteLine("Connecting Billing Manager");
            // SetListener(this) routes purchase results to OnPurchasesUpdated; each call builds a
            // fresh client and replaces the previous one.
            _billingClient = BillingClient.NewBuilder(_activity).EnablePendingPurchases().SetListener(this).Build();

            _connectionStatus = ConnectionStatus.Connecting;
            // The outcome arrives in OnBillingSetupFinished or OnBillingServiceDisconnected.
            _billingClient.StartConnection(this);
        }
        
        protected override void Dispose(bool disposing)
        {
            if (_billingClient != null)
            {
                // Closes the Play connection before the wrapped Java object is released.
                _billingClient.EndConnection();
                _billingClient.Dispose();
                _billingClient = null;
            }
            base.Dispose(disposing);
        }
    }
}
