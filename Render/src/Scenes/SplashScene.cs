/*
 * Shows a splash screen with three logo presenters placed on the shared core panel, fades it in
 * from white and later fades it out to a chosen next scene. The constructor adds the presenters
 * and subscribes to the panel's Clicked event; Dispose removes both. Clicks are counted by the
 * event handler at any time, while UpdateScene decides when to leave. After the fade-out ends, the
 * number of clicks picks between the title scene and the main menu.
 */
using System;
using FenraTro;
using Layout;
using Microsoft.Xna.Framework;
using TalteroAudio;
using Render.Scenes.Transitions;
using VisualCore;

namespace Render.Scenes
{
	public class SplashScene : Scene
	{
		private int _clickCount = 0;

		/// <summary>
		/// Three seconds of splash time after the fade-in, not counting transitions.
		/// </summary>
		private TimeSpan _maxDuration = new TimeSpan(0, 0, 0, 3);
		private TimeSpan _duration = TimeSpan.Zero;

		private PaintablePresenter _talteroGames;
		private PaintablePresenter _monogame;
		private PaintablePresenter _fmod;

		public override SceneType SceneType 
		{
			get { return SceneType.Splash; }
		}

		public SplashScene()
		{
			//TalteroGames.
			_talteroGames = new PaintablePresenter("TalteroGames");
			_talteroGames.HorizontalJustification = GalraLin.HorizontalJustification.Center;
			_talteroGames.VerticalJustification = GalraLin.VerticalJustification.Top;
			_talteroGames.Margin = RenderUtilities.TileSize;
			_talteroGames.IsClickable = false;
			// The presenters live on the shared core panel, so Dispose must release them or they
			// would stay on later scenes.
			LayoutManager.CorePanel.AddChild(_talteroGames);

			_monogame = new PaintablePresenter("Monogame");
			_monogame.HorizontalJustification = GalraLin.HorizontalJustification.Left;
			_monogame.VerticalJustification = GalraLin.VerticalJustification.Bottom;
			_monogame.Margin = RenderUtilities.TileSize;
			_monogame.IsClickable = false;
			LayoutManager.CorePanel.AddChild(_monogame);

			_fmod = new PaintablePresenter("Fmod");
			_fmod.HorizontalJustification = GalraLin.HorizontalJustification.Right;
			_fmod.VerticalJustification = GalraLin.VerticalJustification.Bottom;
			_fmod.Margin = RenderUtilities.TileSize;
			_fmod.IsClickable = false;
			LayoutManager.CorePanel.AddChild(_fmod);

			LayoutManager.CorePanel.Clicked += CorePanel_Clicked;
		}

		private void CorePanel_Clicked(object sender, EventArgs e)
		{
			_clickCount++;
		}

		public override void Start()
		{
			MusicCueRequest.Raise(GalraLin.Kinds.MusicKind.Splash, false);

			ClearColor = Color.White;
			Draw();

			FadeTransition transition = new FadeTransition();
			StartTransition(transition, new TimeSpan(0,0,0,0, 500), TransitionKind.In, Color.White);
		}

		public override void UpdateScene(GameTime gameTime)
		{
			base.UpdateScene(gameTime);

			// Returning here keeps the fade-out from being restarted every frame once it begins,
			// and stops the timer during the fade-in.
			if (CurrentTransition != null)
				return;

			if (_clickCount > 0 || _duration >= _maxDuration || KeyboardStateHolder.IsAnyKeyPressed() ||
				PokeStateHolder.IsPoking || GamePadStateHolder.IsButtonPressed())
			{
				FadeTransition transition = new FadeTransition();
				StartTransition(transition, new TimeSpan(0, 0, 0, 0, 500), TransitionKind.Out, Color.White);
			}		

			// With 60 updates per second, about 180 updates pass the three-second limit.
			_duration += gameTime.ElapsedGameTime;
		}

		protected override void OnTransitionEnded(Transition oldTransition)
		{
			oldTransition.Dispose();

			if (oldTransition.Kind == TransitionKind.Out)
			{
				ClearColor = Color.White;

				// A single click goes to Title; a second click, even during the fade, skips
				// straight to MainMenu.
				if (_clickCount < 2)
					RequestNewScene(SceneType.Title);
				else
					RequestNewScene(SceneType.MainMenu);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_talteroGames != null)
				{
					_talteroGames.Dispose();
					_talteroGames = null;

					// Unsubscribing inside this null check means a repeated Dispose does not
					// remove the handler twice.
					LayoutManager.CorePanel.Clicked -= CorePanel_Clicked;
				}

				if (_monogame != null)
				{
					_monogame.Dispose();
					_monogame = null;
				}

				if (_fmod != null)
				{
					_fmod.Dispose();
					_fmod = null;
				}
			}

			base.Dispose(disposing);
		}
	}
}
