/*
 * Makes a short horizontal camera shake whenever a ShakeScreenEventArgs is published. A Heavy
 * shake starts at amplitude 10 and any other type at 5. Update turns the remaining time into a
 * cosine offset in ShakeVector, and the amplitude shrinks each frame until the one-second window
 * ends. Subscribing happens in the constructor and unsubscribing in Dispose.
 */
namespace Render.Scenes
{
    #region References

    using System;
    using GalraLin.Events;
    using Microsoft.Xna.Framework;
    using Render.Scenes.Events;

    #endregion

    public class ScreenShaker : IDisposable
    {
        #region Fields

        float currentShake;
        TimeSpan totalShakeTime = TimeSpan.FromSeconds(1);
        TimeSpan shakeTimeRemaining;

        #endregion

        #region Properties

        public bool IsShaking { get; private set; }

        public Vector2 ShakeVector { get; private set; }

        #endregion

        #region Public Members

        public ScreenShaker()
        {
            EventAggregator.Subscribe<ShakeScreenEventArgs>(this.OnScreenShake);
        }

        /// <summary>
        /// A new event restarts the full second and replaces the amplitude, even if a shake is
        /// already running.
        /// </summary>
        public void OnScreenShake(ShakeScreenEventArgs e)
        {
            this.IsShaking = true;
            this.shakeTimeRemaining = this.totalShakeTime;
            this.currentShake = GetScreenShake(e.ScreenShakeType);
        }

        public void Update(GameTime gameTime)
        {
            if (!this.IsShaking)
                return;

            if (this.shakeTimeRemaining > TimeSpan.Zero)
            {
                // The offset oscillates with remaining time at 100 radians per second, on X only.
                this.ShakeVector = new Vector2((float)Math.Cos(this.shakeTimeRemaining.TotalSeconds * 100) * this.currentShake, 0f);
                this.shakeTimeRemaining -= gameTime.ElapsedGameTime;
                // The decay compounds: the amplitude is multiplied by the remaining fraction each
                // frame. Example: a Heavy shake with 16 ms frames gives 10 × 0.984 = 9.84, then
                // 9.84 × 0.968 ≈ 9.52.
                this.currentShake = this.currentShake * (float)(this.shakeTimeRemaining.TotalSeconds / this.totalShakeTime.TotalSeconds);

                // Clamps the remaining time to zero and stops, leaving ShakeVector at its last
                // computed value.
                if (this.shakeTimeRemaining <= TimeSpan.Zero)
                {
                    this.shakeTimeRemaining = TimeSpan.Zero;
                    this.IsShaking = false;
                }
            }
        }

        float GetScreenShake(ScreenShakeType screenShakeType)
        {
            if (screenShakeType == ScreenShakeType.Heavy)
                return 10.0f;
            else
                return 5.0f;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unsubscribes so the aggregator no longer calls into a disposed shaker.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                EventAggregator.Unsubscribe<ShakeScreenEventArgs>(this.OnScreenShake);
            }
        }

        #endregion
    }
}
