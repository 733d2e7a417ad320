/*
 * Implements the ad controller interface without ads: every show, hide, pause, restore and disable
 * call returns at once, and only Initialize has an effect, writing one console line. The events
 * are declared but never raised in this class, so subscribers get no status, purchase or restore
 * notifications from it.
 */
using GalraLin;
using System;

namespace Render.Ads
{
    public class NoAdsController : IAdController
    {
        /// <summary>
        /// Reports ads as enabled even though nothing is ever shown.
        /// </summary>
        public AdsStatus AdsStatus => AdsStatus.Active;

        /// <summary>
        /// Always false, so callers should not offer a restore option.
        /// </summary>
        public bool CanRestore => false;

        /// <summary>
        /// The pausable argument is not stored or used, so Pause and Resume have nothing to act on.
        /// </summary>
        public void Initialize(IPausable pausable)
        {
            Console.WriteLine("Initializing No AdsController");
        }
        public void ShowInterstitial()
        {
        }
        public void ShowBanner()
        {
        }
        public void ShowVideo()
        {
        }
        public void HideBanner()
        {
        }
        public void Pause()
        {
        }
        public void Resume()
        {
        }
        public void TryRestore()
        {
        }
        public void TryDisableAds()
        {
        }
        public event EventHandler AdsStatusChanged;
        public event EventHandler AdsPurchasingStarted;
        public event EventHandler AdsPurchasingFinished;
        public event EventHandler AdsRestoringStarted;
        public event EventHandler<bool> AdsRestoringFinished;

        /// <summary>
        /// Nothing is acquired, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }


    }
}
