/*
 * Tints the scene with a burst of lightning flashes whenever a lightning event arrives on the
 * global event aggregator. The event handler arms a countdown. Each Update call ticks it, starts a
 * 120 ms fade toward white, and schedules the next pulse 80–160 ms later while pulses remain.
 * Dispose drops the subscription.
 */
using System;
using GalraLin;
using GalraLin.Events;
using Microsoft.Xna.Framework;
using VisualCore.Events;

namespace Render.Lighting
{
	public class LightingManager : IDisposable
	{
		private readonly TimeSpan _lightningFlashDuration = new TimeSpan(0, 0, 0, 0, 120);

		private Color _defaultLighting;
		private TimeSpan _timeTilNextLightningFlash;
		private TimeSpan _currentLightningFlashTimeRemaining;
		private float _nextLightningStrength;
		private int _numberOfPulsesRemaining;

		public Color DefaultLighting
		{
			get => _defaultLighting;
			// Setting the default also resets the current color at once, so the change shows
			// before the next Update.
			set => _defaultLighting = CurrentLighting = value;

		}

		public Color CurrentLighting { get; private set; }

		public LightingManager()
		{
			EventAggregator.Subscribe<GlobalEventArgs>(ProcessEvent);
			DefaultLighting = Color.White;
		}

		public void Update(GameTime gameTime)
		{
			if (_timeTilNextLightningFlash > TimeSpan.Zero)
			{
				_timeTilNextLightningFlash -= gameTime.ElapsedGameTime;
				if (_timeTilNextLightningFlash <= TimeSpan.Zero)
				{

					CurrentLighting = Color.Lerp(DefaultLighting, Color.White, _nextLightningStrength);
					// Each pulse is 80–100% as strong as the one before, so a burst dims as it
					// goes, for example from 1 to 0.9 to 0.75.
					_nextLightningStrength = RandomUtilities.GetRandom(_nextLightningStrength * 0.8f, _nextLightningStrength);
					_currentLightningFlashTimeRemaining = _lightningFlashDuration;

					if (_numberOfPulsesRemaining > 0)
					{
						_numberOfPulsesRemaining--;
						_timeTilNextLightningFlash = RandomUtilities.GetRandom(new TimeSpan(0, 0, 0, 0, 80), new TimeSpan(0, 0, 0, 0, 160));
					}
				}
			}

			if (_currentLightningFlashTimeRemaining > TimeSpan.Zero)
			{
				// The flash fades linearly: with 60 of 120 ms left and strength 0.8, the lerp
				// factor is 0.4.
				CurrentLighting = Color.Lerp(DefaultLighting, Color.White, (float)(_nextLightningStrength * (_currentLightningFlashTimeRemaining.TotalMilliseconds / _lightningFlashDuration.TotalMilliseconds)));

				_currentLightningFlashTimeRemaining -= gameTime.ElapsedGameTime;
				// Returning here keeps the flash color instead of falling through to the reset
				// below.
				return;
			}

			CurrentLighting = DefaultLighting;
		}

		private void ProcessEvent(GlobalEventArgs e)
		{
			if (e.Cue.Category == GameEvent.Lightning)
			{
				// A new event during a burst restarts it at full strength with a fresh pulse
				// count.
				_numberOfPulsesRemaining = RandomUtilities.GetRandom(3, 12);
				_nextLightningStrength = 1;
				_timeTilNextLightningFlash = new TimeSpan(0, 0, 0, 0, 50);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				EventAggregator.Unsubscribe<GlobalEventArgs>(ProcessEvent);
			}
		}
	}
}
