/*
 * Serves as the base for screen transitions that render into their own render target over a set
 * time. Start records the source texture, duration, kind and clear color. Update counts the time
 * down and raises TransitionCompleted once it runs out. Draw wraps the subclass's DrawTransition
 * between binding and clearing the target and a sprite batch Begin/End. Handlers of
 * TransitionDrawingBegun can draw into the cleared target before the batch starts, and
 * TransitionDrawingFinished fires after it ends.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VisualCore;

namespace Render.Scenes.Transitions
{
	public abstract class Transition : IDisposable
	{
		private bool IsTransitioning
		{
			set
			{
				this._isTransitioning = value;
			}
		}
		public TransitionKind Kind { get; private set; }
		public TimeSpan TransitionTime { get; private set; }
		public TimeSpan TransitionTimeRemaining { get; private set; }
		public RenderTarget2D SourceTexture { get; protected set; }
		public RenderTarget2D RenderTarget { get; private set; }
		public Color ClearColor { get; private set; }
		public event EventHandler TransitionDrawingBegun;
		public event EventHandler TransitionDrawingFinished;
		public event EventHandler TransitionCompleted;

		public virtual void Start(RenderTarget2D sourceTexture, TimeSpan transitionTime, TransitionKind kind, Color clearColor)
		{
			// The target is recreated only on the first start or when the source size changes,
			// with the old one disposed first; repeated starts with same-sized sources reuse it.
			if (this.SourceTexture == null || sourceTexture.Width != this.SourceTexture.Width || sourceTexture.Height != this.SourceTexture.Height)
			{
				if (this.RenderTarget != null)
				{
					this.RenderTarget.Dispose();
				}
				this.RenderTarget = new RenderTarget2D(RenderUtilities.GraphicsDevice, sourceTexture.Width, sourceTexture.Height);
			}
			this.SourceTexture = sourceTexture;
			this.TransitionTime = transitionTime;
			this.TransitionTimeRemaining = transitionTime;
			this.Kind = kind;
			this.ClearColor = clearColor;
			this.IsTransitioning = true;
		}

		public virtual void Update(GameTime gameTime)
		{
			// No check stops the countdown at zero, so TransitionCompleted is raised on every
			// Update call once time has run out.
			this.TransitionTimeRemaining -= gameTime.ElapsedGameTime;
			if (this.TransitionTimeRemaining <= TimeSpan.Zero)
			{
				this.IsTransitioning = false;
				if (this.TransitionCompleted != null)
				{
					this.TransitionCompleted(this, EventArgs.Empty);
				}
			}
		}

		public void Draw()
		{
			this.BeginDraw();
			this.DrawTransition();
			this.EndDraw();
		}

		/// <summary>
		/// Runs inside an open sprite batch with this transition's target bound, so overrides only
		/// issue draw calls.
		/// </summary>
		protected virtual void DrawTransition()
		{
		}

		private void BeginDraw()
		{
			if (this.TransitionDrawingBeginning != null)
			{
				this.TransitionDrawingBeginning(this, EventArgs.Empty);
			}
			// All following drawing goes into this transition's target until a caller sets another
			// one.
			RenderUtilities.GraphicsDevice.SetRenderTarget(this.RenderTarget);
			RenderUtilities.GraphicsDevice.Clear(this.ClearColor);
			if (this.TransitionDrawingBegun != null)
			{
				this.TransitionDrawingBegun(this, EventArgs.Empty);
			}
			// Non-premultiplied blending and point-clamp sampling apply to everything drawn in
			// DrawTransition.
			RenderUtilities.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null, null, null);
		}

		private void EndDraw()
		{
			if (this.TransitionDrawingFinishing != null)
			{
				this.TransitionDrawingFinishing(this, EventArgs.Empty);
			}
			// The batch ends before TransitionDrawingFinished is raised, so its handlers see every
			// sprite already flushed to the target.
			RenderUtilities.SpriteBatch.End();
			if (this.TransitionDrawingFinished != null)
			{
				this.TransitionDrawingFinished(this, EventArgs.Empty);
			}
		}
		private bool _isTransitioning;
		private EventHandler TransitionDrawingBeginning;
		private EventHandler TransitionDrawingFinishing;
		#region IDisposable

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && this.RenderTarget != null)
			{
				// Only the target created in Start is released; SourceTexture is not disposed
				// here.
				this.RenderTarget.Dispose();
				this.RenderTarget = null;
			}
		}
		#endregion
	}
}
