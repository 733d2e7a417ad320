/*
 * Base for screens that draw into an offscreen render target, optionally through a transition.
 * Update and Draw each choose between the running transition and the scene itself. RenderTarget
 * points at the scene target normally and at the transition's target while one runs; EndTransition
 * points it back. The scene target is rebuilt on each EnvironmentChanged, and RequestNewScene
 * marks the scene complete and hands the current RenderTarget to listeners.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Layout;
using Render.Scenes.Transitions;
using VisualCore;
using Render.Scenes.UIs;

namespace Render.Scenes
{

	public abstract class Scene: IDisposable
	{
		public abstract SceneType SceneType { get; }

		public RenderTarget2D RenderTarget { get; private set; }
		public Color ClearColor { get; set; }
		public bool IsSceneCompleted { get; private set; }
		protected RenderTarget2D SceneRenderTarget { get; private set; }
		protected Transition CurrentTransition { get; private set; }
		/// <summary>
		/// When true, the scene keeps updating underneath a running transition.
		/// </summary>
		public bool UpdateSceneWhenTransitioning { get; protected set; }

		public event EventHandler<NewSceneRequestedArgs> NewSceneRequested;

		/// <summary>
		/// Both targets are still null when BuildSceneRenderTarget runs here, so it already sets
		/// RenderTarget; the assignment below sets the same value again.
		/// </summary>
		public Scene()
		{
			BuildSceneRenderTarget();
			RenderUtilities.EnvironmentChanged += RenderUtilities_EnvironmentChanged;
			RenderTarget = SceneRenderTarget;
		}

		public abstract void Start();

		/// <summary>
		/// A transition that is still running is ended first, which unhooks it and disposes it
		/// through OnTransitionEnded. The new one then starts from the scene target.
		/// </summary>
		protected void StartTransition(Transition transition, TimeSpan transitionTime, TransitionKind kind, Color transitionColor)
		{
			if (CurrentTransition != null)
			{
				EndTransition();
			}
			CurrentTransition = transition;
			CurrentTransition.TransitionCompleted += Transition_TransitionCompleted;
			CurrentTransition.Start(SceneRenderTarget, transitionTime, kind, transitionColor);
			RenderTarget = CurrentTransition.RenderTarget;
			OnTransitionStarted();
		}

		public virtual void UpdateScene(GameTime gameTime) { }

		public virtual void UpdateTransition(GameTime gameTime)
		{
			CurrentTransition.Update(gameTime);
		}

		public void Update(GameTime gameTime)
		{
			if (CurrentTransition != null)
			{
				UpdateTransition(gameTime);
				if (UpdateSceneWhenTransitioning)
				{
					UpdateScene(gameTime);
				}
			}
			else
			{

				UpdateScene(gameTime);
			}
		}

		/// <summary>
		/// A running transition takes priority, then the completed state, and only then normal
		/// drawing.
		/// </summary>
		public void Draw()
		{
			if (CurrentTransition != null)
			{
				OnDrawTransition();
				return;
			}
			if (IsSceneCompleted)
			{
				OnDrawSceneCompleted();
				return;
			}

			BeginDraw();
			DrawScene();
			EndDraw();
		}

		public virtual void PrepareForDisposal() { }

		#region Protected Draw Methods

		protected virtual void BeginDraw()
		{
			RenderUtilities.GraphicsDevice.SetRenderTarget(SceneRenderTarget);
			RenderUtilities.GraphicsDevice.Clear(ClearColor);
			// Deferred sorting draws in call order, and PointClamp keeps pixel art unfiltered.
			RenderUtilities.SpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null);
		}

		protected void EndDraw()
		{
			RenderUtilities.SpriteBatch.End();
		}

		protected void ForceDrawScene()
		{
			BeginDraw();
			DrawScene();
			EndDraw();
		}

		/// <summary>
		/// The args object is a shared instance, and the next request overwrites its fields.
		/// </summary>
		protected void RequestNewScene(SceneType sceneType)
		{
			IsSceneCompleted = true;
			NewSceneRequestedArgs.Instance.OldRenderTarget = RenderTarget;
			NewSceneRequestedArgs.Instance.SceneType = sceneType;
			NewSceneRequested?.Invoke(this, NewSceneRequestedArgs.Instance);
		}

		protected virtual void DrawScene()
		{
			LayoutManager.Draw();
		}

		protected virtual void OnDrawTransition()
		{
			CurrentTransition.Draw();
		}

		/// <summary>
		/// Clears the target to ClearColor without drawing any scene content.
		/// </summary>
		protected virtual void OnDrawSceneCompleted()
		{
			BeginDraw();
			EndDraw();
		}

		protected virtual void OnTransitionStarted() { }

		protected virtual void OnTransitionEnded(Transition oldTransition)
		{
			oldTransition.Dispose();
		}

		/// <summary>
		/// Sizes the core layout panel to the current RenderTarget and re-lays it out.
		/// </summary>
		protected virtual void OnSceneRenderTargetRebuilt()
		{
			LayoutManager.CorePanel.Width = RenderTarget.Width;
			LayoutManager.CorePanel.Height = RenderTarget.Height;
			LayoutManager.Arrange();
			ButtonNavigator.Instance.TryRefocus();
		}

		#endregion Protected Draw Methods
		#region Private Methods

		/// <summary>
		/// The handler is unhooked and the scene target restored before the old transition is
		/// passed on for disposal.
		/// </summary>
		private void EndTransition()
		{
			Transition oldTransition = CurrentTransition;
			CurrentTransition.TransitionCompleted -= Transition_TransitionCompleted;
			CurrentTransition = null;
			RenderTarget = SceneRenderTarget;
			OnTransitionEnded(oldTransition);
		}

		/// <summary>
		/// If RenderTarget still pointed at the old scene target, it moves to the new one. If a
		/// transition's target is showing, RenderTarget keeps it until EndTransition.
		/// </summary>
		private void BuildSceneRenderTarget()
		{
			if (SceneRenderTarget != null)
			{
				SceneRenderTarget.Dispose();
			}
			var old = SceneRenderTarget;
			SceneRenderTarget = new RenderTarget2D(RenderUtilities.GraphicsDevice, RenderUtilities.CurrentEnvironment.SceneWidth, RenderUtilities.CurrentEnvironment.SceneHeight);
			if (RenderTarget == old)
			{
				RenderTarget = SceneRenderTarget;
			}
			OnSceneRenderTargetRebuilt();
		}

		#endregion Private Methods
		#region Event Methods

		/// <summary>
		/// Completions from a transition that is no longer current are ignored.
		/// </summary>
		private void Transition_TransitionCompleted(object sender, EventArgs e)
		{
			Transition transition = sender as Transition;
			if (CurrentTransition == transition)
			{
				EndTransition();
			}
		}

		private void RenderUtilities_EnvironmentChanged(object sender, EventArgs e)
		{
			BuildSceneRenderTarget();
		}

		#endregion Event Methods
		#region IDisposable code

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes whichever target RenderTarget holds at the time, then unsubscribes. A second
		/// call sees null and does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing && RenderTarget != null)
			{
				RenderTarget.Dispose();
				RenderTarget = null;
				RenderUtilities.EnvironmentChanged -= RenderUtilities_EnvironmentChanged;
			}
		}

		#endregion IDisposable code
	}
}
