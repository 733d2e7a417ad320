/*
 * Turns game events into calls on a pluggable ad controller, through one shared instance.
 * SetupAdController first releases the previous controller and its subscriptions, then stores the
 * new one. A NoAdsController is stored but gets no subscriptions, so it never receives calls.
 * Level start requests and level unlocks choose between an interstitial and a video, and the level
 * menu's visibility shows or hides the banner. The ad controller's status changes are raised again
 * through this class's own AdsStatusChanged event.
 */
using System;
using Render.Scenes.Events;
using GalraLin.Events;

namespace Render.Ads
{
	public class AdDisplayController : IDisposable
	{
		public IAdController AdController { get; private set; }
		public static AdDisplayController Instance { get; } = new AdDisplayController();

		private AdDisplayController ()
		{
		}

		public void SetupAdController(IAdController adController)
		{
			// Teardown runs first so that calling setup twice does not leave the handlers
			// subscribed twice.
			TearDownAdController();
			this.AdController = adController;
			// TearDownAdController makes the same check, so subscribe and unsubscribe stay paired.
			if (this.AdController is NoAdsController)
			{
				return;
			}
			this.AdController.AdsStatusChanged += AdController_AdsStatusChanged;
			EventAggregator.Subscribe<SceneStartingEventArgs>(OnSceneStarting);
            EventAggregator.Subscribe<MenuShownStateChangedEventArgs>(OnActiveLevelMenuStateChanged);
            EventAggregator.Subscribe<LevelUnlockingEventArgs>(OnLevelUnlocking);
            EventAggregator.Subscribe<LevelRequestedStartEventArgs>(OnLevelRequestedStart);
        }

        public event EventHandler AdsStatusChanged;

		void AdController_AdsStatusChanged (object sender, EventArgs e)
		{
			// The event is raised again with this class as sender and empty args, so listeners
			// need no reference to the underlying controller.
			this.AdsStatusChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnLevelRequestedStart(LevelRequestedStartEventArgs e)
		{
			// An interstitial is shown only when the requested level is not the last unlocked one.
			if (!e.IsLastUnlockedLevel)
			{
                AdController.ShowInterstitial();
			}
		}

		private void OnLevelUnlocking(LevelUnlockingEventArgs e)
		{
			// Checks run in order. An unsolved previous level always gets a video. Group 0, levels
			// 1 and 2 get nothing. Level index 0, 3 or 5 in any group gets a video. Anything else
			// gets an interstitial. Group 0 level 0 gets a video, and group 1 level 1 gets an
			// interstitial.
			if (e.PreviousLevelSolved == false)
			{
				this.AdController.ShowVideo();
                return;
			} else if (e.Level.GroupIndex == 0 && (e.Level.LevelIndex == 1 || e.Level.LevelIndex == 2))
			{
				// not interstitials
				return;
			}
            else if (e.Level.LevelIndex == 0 || e.Level.LevelIndex == 3 || e.Level.LevelIndex == 5)
			{
				// video
                this.AdController.ShowVideo();
                return;
			}
			// interstitial
			this.AdController.ShowInterstitial();
		}

		private void OnActiveLevelMenuStateChanged(MenuShownStateChangedEventArgs e)
		{
			Console.WriteLine("Menu Shown: " + e.IsShown.ToString());
			// The banner is hidden in every other case, including a shown menu with ads forced
			// off.
			if (e.IsShown && e.ForceDontShowAds == false)
			{
				this.AdController.ShowBanner();
			}
			else
			{
				this.AdController.HideBanner();
			}
		}

		private void OnSceneStarting(SceneStartingEventArgs e)
		{
            
		}

		private void TearDownAdController()
		{
			if (this.AdController != null)
			{
				if (!(this.AdController is NoAdsController))
				{
					this.AdController.AdsStatusChanged -= AdController_AdsStatusChanged;
					EventAggregator.Unsubscribe<SceneStartingEventArgs>(OnSceneStarting);
                    EventAggregator.Unsubscribe<MenuShownStateChangedEventArgs>(OnActiveLevelMenuStateChanged);
                    EventAggregator.Unsubscribe<LevelUnlockingEventArgs>(OnLevelUnlocking);
                    EventAggregator.Unsubscribe<LevelRequestedStartEventArgs>(OnLevelRequestedStart);
				}
				// The reference is cleared for NoAdsController as well, so the instance holds no
				// controller until setup is called again.
				this.AdController = null;
			}
		}

		#region IDisposable implementation

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.AdController != null)
				{
					TearDownAdController();
				}
			}
		}

		#endregion

	}
}
