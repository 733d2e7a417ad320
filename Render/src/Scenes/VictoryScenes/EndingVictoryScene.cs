/*
 * Plays the ending victory sequence. When the victory transition-in ends, the level view pans for
 * one second to frame the actor named Wark. When that pan completes, the two named actors are
 * queued to morph, the lighting is reset and a ten-second timer starts. When that timer elapses,
 * the scene's alpha fades from 1 to 0 over one second. The constructor wires up the event handlers
 * that chain these steps, and Dispose removes them.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

using VisualCore;
using GalraLin;
using GalraLin.Timers;
using TalteroAudio;
using Render.Actors;
using Render.Scenes.Transitions;
using Render.Scenes.LevelSelection;
using World.Scripting;

namespace Render.Scenes.VictoryScenes
{
	public class EndingVictoryScene : VictoryScene
	{
		private Actor _warkActor;
		private ElementCommander _warkCommander;
		private Actor _wimbleActor;
		private ElementCommander _wimbleCommander;
		/// <summary>
		/// Created stopped, it counts only once LevelPixelOffset_Completed starts it and
		/// UpdateScene feeds it elapsed game time.
		/// </summary>
		private UpdateTimer _timerTilFade = new UpdateTimer(TimeSpan.FromSeconds(10), false, false);

		public EndingVictoryScene(LevelScene activeLevelScene, LevelGroupCollection levelGroupCollection)
			: base(activeLevelScene, levelGroupCollection)
		{
			LevelPixelOffset.Completed += new EventHandler(LevelPixelOffset_Completed);
			_timerTilFade.Elapsed += _timerTilFade_Elapsed;
			LevelPainter.SetLighting(activeLevelScene.LevelPainter.LightingManager.DefaultLighting);

			// First throws if no actor has the name, so the level must contain both Wimble and
			// Wark.
			var actors = LevelPainter.PaintableCollection.FindAll<VeltatiaActor>();
			_wimbleActor = actors.Where(t => t.Name == "Wimble").First();
			_warkActor = actors.Where(t => t.Name == "Wark").First();

			_wimbleCommander = new ElementCommander(_wimbleActor.Element);
			Director.AddCommander(_wimbleCommander);
			_warkCommander = new ElementCommander(_warkActor.Element);
			Director.AddCommander(_warkCommander);
		}
		private void _timerTilFade_Elapsed(object sender, EventArgs e)
		{
			AlphaOverTime.Start
			(
				TimeSpan.FromSeconds(1),
				1f,
				0f,
				ValueOverTimeMovementType.Go,
				1
			);
		}

		public override void UpdateScene(GameTime gameTime)
		{
			base.UpdateScene(gameTime);
			_timerTilFade.Update(gameTime.ElapsedGameTime);
		}

		protected override void OnTransitionEnded(Transition oldTransition)
		{
			base.OnTransitionEnded(oldTransition);

			if (oldTransition == VictoryTransitionIn)
			{
				Point oldOffset = LevelPainter.PixelOffset;
				Point levelCenter = RenderUtilities.GetCenterPoint(new Rectangle(0, 0, RenderUtilities.CurrentEnvironment.MapWidth, RenderUtilities.CurrentEnvironment.MapHeight));
				Point warkLevelMapPixel = RenderUtilities.GetPixelLocationFromTileLocation(_warkActor.Element.MapLocation);

				// The offset puts Wark's pixel at the map center, then shifts it down by two
				// tiles. For example, a center of (400,300), Wark at (160,96) and 32-pixel tiles
				// give (240,204), then (240,268).
				Point newOffset = levelCenter - warkLevelMapPixel;
				newOffset = new Point(newOffset.X, newOffset.Y + RenderUtilities.TileSize * 2);

				LevelPixelOffset.Start(TimeSpan.FromSeconds(1), oldOffset, newOffset, ValueOverTimeMovementType.Go, 2);
			}
		}

		private void LevelPixelOffset_Completed(object sender, EventArgs e)
		{
			_wimbleCommander.Wait(TimeSpan.FromSeconds(1), delegate
			{
				_wimbleActor.Cue(new Cue(GameEvent.MorphIntoNPC), true);
			});

			_warkCommander.Wait(TimeSpan.FromSeconds(3), delegate
			{
				_warkActor.Cue(new Cue(GameEvent.MorphIntoEnding), true);
			});

			_warkCommander.Wait(TimeSpan.FromSeconds(1), delegate
			{
			});

			// This undoes the lighting the constructor copied from the active level's default,
			// once the pan has finished.
			LevelPainter.ResetLighting();

			_timerTilFade.Start();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The handlers are removed and the timer is nulled, so a second Dispose call skips
				// this block.
				if (LevelPixelOffset != null)
					LevelPixelOffset.Completed -= LevelPixelOffset_Completed;
				if (_timerTilFade != null)
				{
					_timerTilFade.Elapsed -= _timerTilFade_Elapsed;
					_timerTilFade.Stop();
					_timerTilFade = null;
				}
			}

			base.Dispose(disposing);
		}
	}
}
