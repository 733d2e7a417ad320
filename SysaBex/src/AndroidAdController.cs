/*
 * Shows and recycles platform ads (a bottom-anchored banner plus two full-screen ads) and switches
 * them off once a disable-ads purchase succeeds. The constructor starts a billing manager, and
 * Initialize sets up the ads SDK and preloads both full-screen ads. The banner is built only when
 * first shown. When a full-screen ad closes, its listener tears it down and loads a replacement,
 * so the next show call has a fresh ad ready. A successful purchase releases the billing manager
 * and flips AdsStatus to Disabled.
 */
using System;
using GalraLin;
using Render;
using Render.Ads;
using Android.Gms.Ads;
using Android.Widget;
using Android.Views;
using Microsoft.Xna.Framework;
using Android.App;
using Android.Util;
using Color = Android.Graphics.Color;

namespace SysaBex
{
    public class AndroidAdController : IAdController, IDisposable
    {
        public event EventHandler AdsStatusChanged;
        public event EventHandler AdsPurchasingStarted;
        public event EventHandler AdsPurchasingFinished;
        public event EventHandler AdsRestoringStarted;
        public event EventHandler<bool> AdsRestoringFinished;

        /// <summary>
        /// Starts as Active; the setter raises AdsStatusChanged only on a real change, so setting
        /// Disabled twice notifies once.
        /// </summary>
        private AdsStatus _adsStatus = AdsStatus.Active;
        public AdsStatus AdsStatus
        {
            get
            {
                return _adsStatus;
            }
            private set
            {
                if(_adsStatus != value)
                {
                    _adsStatus = value;
                    AdsStatusChanged?.Invoke(this, EventArgs.Empty);
                }   
            }
        }


        #region TestAdIDs
        const string AppID = "ADMOB_APP_ID";
        const string TestDeviceID = "TEST_DEVICE_ID";
        const string TestInterstitialAdID = "ca-app-pub-3940256099942544/1033173712";
        const string TestBannerAdID = "ca-app-pub-3940256099942544/6300978111";
        #endregion
        const string BannerAdID = "BANNER_AD_UNIT_ID";
        const string InterstitialAdID = "INTERSTITIAL_AD_UNIT_ID";
        const string VideoAdID = "VIDEO_AD_UNIT_ID";

        /// <summary>
        /// Set to null once the purchase succeeds or on Dispose; later calls check for null rather
        /// than reconnecting.
        /// </summary>
        AndroidBillingManager _androidBillingManager = null;

        FrameLayout _bannerFrame = null;
        AdView _bannerAd = null;
        InterstitialAd _interstitialAd = null;
        AndroidAdListener _interstitialAdListener = null;
        /// <summary>
        /// The video slot uses the same InterstitialAd type as the interstitial, differing only in
        /// its unit id and its own listener.
        /// </summary>
        InterstitialAd _videoAd = null;
        AndroidAdListener _videoAdAdListener = null;

        public bool CanRestore
        {
            get
            {
                return false;
            }
        }

        public AndroidAdController(Activity activity)
        {
            _androidBillingManager = new AndroidBillingManager(activity);
            // The handler is attached before connecting so that a purchase result arriving early
            // is not missed.
            _androidBillingManager.DisableAdsPurchaseCompleted += _androidBillingManager_AdsDisabled;
            _androidBillingManager.EnsureConnection();
        }

        public void Initialize(IPausable pausable)
        {
            Console.WriteLine("Initializing Android AdsController");
            // The SDK is initialized before any ad object is built, and the banner is left until
            // ShowBanner.
            MobileAds.Initialize(Microsoft.Xna.Framework.Game.Activity, AppID);
            LoadInterstitial();
            LoadVideo();
        }

        public void TryRestore()
        {

        }
        public void TryDisableAds()
        {
            // After a successful purchase the manager is gone, so further disable requests do
            // nothing and raise no events.
            if(_androidBillingManager == null)
            {
                return;
            }

            AdsPurchasingStarted?.Invoke(this, EventArgs.Empty);
            _androidBillingManager.PurchaseDisableAds();
        }

        public void ShowBanner()
        {
            // Only the banner path re-checks the billing connection, so the connection is restored
            // while ads are still being shown.
            _androidBillingManager?.EnsureConnection();
            LoadBanner();
            // LoadBanner guarantees _bannerFrame exists, so this dereference is only reached after
            // the frame was created.
            _bannerFrame.Visibility = ViewStates.Visible;
        }

        public void HideBanner()
        {
            if(_bannerFrame != null)
            {
                _bannerFrame.Visibility = ViewStates.Gone;
            }
            // TearDownBanner calls back into HideBanner after clearing _bannerAd. The nested call
            // finds nothing to tear down and loads a fresh banner into the hidden frame, and the
            // LoadBanner here then sees both objects already present.
            TearDownBanner();
            LoadBanner();
        }

        public void ShowInterstitial()
        {
            if (_interstitialAd != null)
                _interstitialAd.Show();
        }

        public void ShowVideo()
        {
            if (_videoAd != null)
                _videoAd.Show();
        }

        public void Pause()
        {
            #region BannerAd
            // Goes through the same teardown as HideBanner, so the frame ends up Gone with a newly
            // requested AdView inside it.
            TearDownBanner();
            #endregion
        }

        public void Resume()
        {
            #region BannerAd
            _bannerAd?.Resume();
            #endregion
        }

        private void LoadBanner()
        {
            // The frame is added to the activity's content view only once and is reused across
            // every banner teardown; only the AdView inside it is replaced.
            if (_bannerFrame == null)
            {
                _bannerFrame = new FrameLayout(Microsoft.Xna.Framework.Game.Activity);
                FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, GravityFlags.Bottom | GravityFlags.CenterHorizontal);
                ((Android.App.Activity)(Microsoft.Xna.Framework.Game.Activity)).AddContentView(_bannerFrame, layoutParams);
            }

            // A banner that already exists is kept as it is, so repeated ShowBanner calls do not
            // issue new ad requests.
            if (_bannerAd == null)
            {
                _bannerAd = new AdView(Microsoft.Xna.Framework.Game.Activity);
                _bannerAd.AdSize = AdSize.Banner;
                _bannerAd.AdUnitId = BannerAdID;
                _bannerAd.LoadAd(new AdRequest.Builder().AddTestDevice(TestDeviceID).Build());
                _bannerFrame.AddView(_bannerAd);
            }
        }

        private void LoadInterstitial()
        {
            // Guarded by null so a load while an ad is still held does nothing; the Closed handler
            // clears the field first to force a reload.
            if (_interstitialAd == null)
            {
                _interstitialAd = new InterstitialAd(Microsoft.Xna.Framework.Game.Activity);
                _interstitialAd.AdUnitId = InterstitialAdID;
                _interstitialAdListener = new AndroidAdListener();
                _interstitialAdListener.Closed += InterstitialAd_Closed;
                _interstitialAd.AdListener = _interstitialAdListener;
                _interstitialAd.LoadAd(new AdRequest.Builder().AddTestDevice(TestDeviceID).Build());
            }
        }

        private void LoadVideo()
        {
            if (_videoAd == null)
            {
                _videoAd = new InterstitialAd(Microsoft.Xna.Framework.Game.Activity);
                _videoAd.AdUnitId = VideoAdID;
                _videoAdAdListener = new AndroidAdListener();
                _videoAdAdListener.Closed += _videoAdAdListener_Closed;
                _videoAd.AdListener = _videoAdAdListener;
                _videoAd.LoadAd(new AdRequest.Builder().AddTestDevice(TestDeviceID).Build());
            }
        }

        private void TearDownBanner()
        {
            if (_bannerAd == null)
            {
                return;
            }

            _bannerAd.Destroy();
            _bannerAd.Dispose();
            _bannerAd = null;
            // The emptied frame stays attached so that LoadBanner can put the next AdView into it.
            _bannerFrame.RemoveAllViews();
            HideBanner();
        }

        private void TearDownInterstitial()
        {
            if (_interstitialAd != null)
            {
                // The listener is detached from the ad before either is disposed, and its Closed
                // handler is removed before the field is cleared, so the old pair cannot call back
                // into this controller.
                _interstitialAd.AdListener = null;
                _interstitialAd.Dispose();
                _interstitialAd = null;
                _interstitialAdListener.Dispose();
                _interstitialAdListener.Closed -= InterstitialAd_Closed;
                _interstitialAdListener = null;
            }
        }

        private void TearDownVideo()
        {
            if(_videoAd != null)
            {
                _videoAd.AdListener = null;
                _videoAd.Dispose();
                _videoAd = null;
                _videoAdAdListener.Dispose();
                _videoAdAdListener.Closed -= _videoAdAdListener_Closed;
                _videoAdAdListener = null;
            }
        }

        /// <summary>
        /// The closed ad is discarded and a new one requested straight away, so ShowInterstitial
        /// shows the new ad once it has loaded.
        /// </summary>
        private void InterstitialAd_Closed(object sender, EventArgs e)
        {
            TearDownInterstitial();
            LoadInterstitial();
        }

        private void _videoAdAdListener_Closed(object sender, EventArgs e)
        {
            TearDownVideo();
            LoadVideo();
        }

        private void _androidBillingManager_AdsDisabled(object sender, bool result)
        {
            if (_androidBillingManager == null)
            {
                return;
            }

            // A failed or cancelled purchase keeps the manager and its subscription, so
            // TryDisableAds can be retried.
            if (result == true)
            {
                _androidBillingManager.DisableAdsPurchaseCompleted -= _androidBillingManager_AdsDisabled;
                _androidBillingManager.Dispose();
                _androidBillingManager = null;
                AdsStatus = AdsStatus.Disabled;
            }

            // Raised for both success and failure, so UI waiting on AdsPurchasingStarted is always
            // released.
            AdsPurchasingFinished?.Invoke(this, EventArgs.Empty);
        }

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // All cleanup happens only on the explicit disposing path. The banner is torn down
            // before the frame is disposed, because TearDownBanner still uses the frame.
            if (disposing)
            {
                TearDownBanner();
                TearDownInterstitial();
                TearDownVideo();
                if (_bannerFrame != null)
                {
                    _bannerFrame.Dispose();
                    _bannerFrame = null;
                }
                if(_androidBillingManager != null)
                {
                    _androidBillingManager.DisableAdsPurchaseCompleted -= _androidBillingManager_AdsDisabled;
                    _androidBillingManager.Dispose();
                    _androidBillingManager = null;
                }
            }
        }
        #endregion
    }
}
