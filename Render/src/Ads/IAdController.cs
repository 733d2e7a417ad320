/*
 * Contract for an ad service that takes an IPausable in Initialize, shows interstitial, video and
 * banner ads, and reports status, purchasing and restoring through events.
 */
using System;
using GalraLin;
using Microsoft.Xna.Framework;

namespace Render.Ads
{
  public interface IAdController : IDisposable
  {
    AdsStatus AdsStatus { get; }

    bool CanRestore { get; }

    event EventHandler AdsStatusChanged;

    event EventHandler AdsPurchasingStarted;

    event EventHandler AdsPurchasingFinished;

    event EventHandler AdsRestoringStarted;

    /// <summary>
    /// The bool carries the outcome of the restore.
    /// </summary>
    event EventHandler<bool> AdsRestoringFinished;

    void Initialize(IPausable pausable);

    void ShowInterstitial();

    void ShowVideo();

    void ShowBanner();

    void HideBanner();

    void Pause();

    void Resume();

    void TryRestore();

    void TryDisableAds();
  }
}
