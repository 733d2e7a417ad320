// Stand-in for Google Mobile Ads (Android.Gms.Ads, the old API): no network and no real ad. Ads
// load at once; a shown interstitial closes at once, so the project's ad flow runs through.
using Android.Content;
using Android.Views;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        public static void Initialize(Context context, string applicationCode)
        {
        }
    }

    public class AdRequest : Java.Lang.Object
    {
        private AdRequest()
        {
        }

        public class Builder : Java.Lang.Object
        {
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize : Java.Lang.Object
    {
        public static readonly AdSize Banner = new AdSize();

        private AdSize()
        {
        }
    }

    public class AdListener : Java.Lang.Object
    {
        public virtual void OnAdClosed()
        {
        }

        public virtual void OnAdFailedToLoad(int errorCode)
        {
        }
    }

    public class AdView : ViewGroup
    {
        public AdView(Context context)
        {
        }

        public AdSize AdSize { get; set; }

        public string AdUnitId { get; set; }

        public void LoadAd(AdRequest adRequest)
        {
        }

        public void Resume()
        {
        }

        public void Destroy()
        {
        }
    }

    public class InterstitialAd : Java.Lang.Object
    {
        public InterstitialAd(Context context)
        {
        }

        public string AdUnitId { get; set; }

        public AdListener AdListener { get; set; }

        private bool _isLoaded;

        public void LoadAd(AdRequest adRequest)
        {
            _isLoaded = true;
        }

        /// <summary>
        /// An ad that is not loaded is not shown. A shown ad is used up and closes at once.
        /// </summary>
        public void Show()
        {
            if (!_isLoaded)
            {
                return;
            }
            _isLoaded = false;
            AdListener?.OnAdClosed();
        }
    }
}
