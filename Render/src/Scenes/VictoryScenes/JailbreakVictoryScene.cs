/*
 * Runs the jailbreak victory sequence from three countdowns advanced in UpdateScene. After 10 ms
 * every key block is vaporized. After one second the escape music is requested, the jail actors
 * retract, and scripted commands are queued for the freed taltero and the Veltatia actors. Then,
 * 6.5 seconds later, the scene's alpha fades from 1 to 0 over one second. The two helpers build a
 * command queue for each taltero on the scene's Director.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

using VisualCore;
using GalraLin;
using GalraLin.Kinds;
using TalteroAudio;
using Render.Actors;
using Render.Scenes.LevelSelection;

namespace Render.Scenes.VictoryScenes
{
	public class JailbreakVictoryScene : VictoryScene
	{
		/// <summary>
		/// Each countdown holds the remaining time and fires its action on the frame it first drops
		/// to zero or below.
		/// </summary>
		TimeSpan _timeTilKeyblocksVaporize = TimeSpan.FromMilliseconds(10);
		TimeSpan _timeTilJailbreak = TimeSpan.FromSeconds(1);
		TimeSpan _timeTilFade = TimeSpan.FromSeconds(6.5);

		public JailbreakVictoryScene(LevelScene activeLevelScene, LevelGroupCollection levelGroupCollection)
			: base(activeLevelScene, levelGroupCollection)
		{
		}

		public override void UpdateScene(GameTime gameTime)
		{
			base.UpdateScene(gameTime);

			if (_timeTilKeyblocksVaporize > TimeSpan.Zero)
			{
				_timeTilKeyblocksVaporize -= gameTime.ElapsedGameTime;
				if (_timeTilKeyblocksVaporize <= TimeSpan.Zero)
				{
					// The matching actors are copied into a list before any block is destroyed.
					var keyBlockActors = LevelPainter.PaintableCollection.FindAll<KeyBlockActor>().ToList();
					foreach (KeyBlockActor a in keyBlockActors)
						a.KeyBlockBase.Destroy(DestroyReason.Vaporize);
				}
			}

			if (_timeTilJailbreak > TimeSpan.Zero)
			{
				_timeTilJailbreak -= gameTime.ElapsedGameTime;
				if (_timeTilJailbreak <= TimeSpan.Zero)
				{
					TalteroAudio.MusicCueRequest.Raise(MusicKind.Escape);

					// Clamping to zero keeps this branch from firing again and lets later frames
					// fall through to the fade countdown.
					_timeTilJailbreak = TimeSpan.Zero;

					// Cells are ordered left to right, so the leftmost prisoner gets the longer
					// first-taltero script.
					var jailActors = LevelPainter.PaintableCollection.FindAll<JailActor>().OrderBy(t => t.Element.MapLocation.X);
					bool firstJailedTaltero = true;
					foreach (JailActor a in jailActors)
					{
						a.Retract();
						if (firstJailedTaltero)
						{
							CommandFirstJailedTaltero(a.Jail.JailedTaltero);
							firstJailedTaltero = false;
						}
						else
						{
							CommandOtherJailedTaltero(a.Jail.JailedTaltero);
						}
					}

					var veltatiaActors = LevelPainter.PaintableCollection.FindAll<VeltatiaActor>();
					foreach (VeltatiaActor veltatiaActor in veltatiaActors)
					{
						World.Scripting.ElementCommander bCommander = new World.Scripting.ElementCommander(veltatiaActor.Veltatia);
						Director.AddCommander(bCommander);

						// Each Veltatia actor hops east at once and is cued to switch from idle to
						// action facing east.
						bCommander.Add(new World.Scripting.ScriptedCommand(TimeSpan.Zero, Direction.East, World.Scripting.CommandKind.Hop));

						veltatiaActor.Cue(new Cue(GameEvent.MorphFromIdleToAction, Direction.East), true);

						// Wark's first westward move is timed at 5 s and every other actor's at
						// 5.25 s, so they set off staggered; the 20 moves that follow carry no
						// extra time.
						if (veltatiaActor.Name == "Wark")
						{
							bCommander.Add(new World.Scripting.ScriptedCommand(TimeSpan.FromSeconds(5), Direction.West, World.Scripting.CommandKind.Move));
						}
						else
						{
							bCommander.Add(new World.Scripting.ScriptedCommand(TimeSpan.FromSeconds(5.25), Direction.West, World.Scripting.CommandKind.Move));
						}
						for (int i = 0; i < 20; i++)
							bCommander.Add(new World.Scripting.ScriptedCommand(TimeSpan.Zero, Direction.West, World.Scripting.CommandKind.Move));
					}
				}
			}
			else if (_timeTilFade > TimeSpan.Zero)
			{
				// This is reached only once the jailbreak countdown is zero, so the fade starts
				// 6.5 s after the jailbreak, about 7.5 s into the scene.
				_timeTilFade -= gameTime.ElapsedGameTime;
				if (_timeTilFade <= TimeSpan.Zero)
				{
					_timeTilFade = TimeSpan.Zero;
					AlphaOverTime.Start
					(
						TimeSpan.FromSeconds(1),
						1f,
						0f,
						Render.Scenes.Transitions.ValueOverTimeMovementType.Go,
						1
					);
				}
			}
		}

		/// <summary>
		/// Scripts the leftmost freed taltero: a west hop, then X east moves in all (one plus the
		/// X-1 extra), a step back west, an east move, an east hop and 20 more east moves.
		/// </summary>
		private void CommandFirstJailedTaltero(World.Elements.Player.TalteroNPC jailedTaltero)
		{
			World.Scripting.ElementCommander jailedTalteroCommander = new World.Scripting.ElementCommander(jailedTaltero);
			this.Director.AddCommander(jailedTalteroCommander);
			jailedTalteroCommander.Add(new World.Scripting.ScriptedCommand(TimeSpan.FromSeconds(0.45), Direction.West, World.Scripting.CommandKind.Hop));
			jailedTalteroCommander.Add(new World.Scripting.ScriptedCommand(TimeSpan.FromSeconds(0.5), Direction.East, World.Scripting.CommandKind.Move));
			// Adds X-1 extra right moves, so a taltero at X=5 takes four more steps. If X is 1 or
			// less, none are added.
			for (int i = jailedTaltero.MapLocation.X - 1, x = 0; x < i; x++)
				jailedTalteroCommander.Add(new World.Scripting.ScriptedCommand(TimeSpan.Zero, Direction.East, World.Scripting.CommandKind.Move));
			jailedTalteroCommander.Add(new World.Scripting.ScriptedCommand(TimeSpan.FromSeconds(1), Direction.West, World.Scripting.CommandKind.Move));
			jailedTalteroCommander.Add(new World.Scripting.ScriptedCommand(TimeSpan.FromSeconds(2), Direction.East, World.Scripting.CommandKind.Move));
			jailedTalteroCommander.Add(new World.Scripting.ScriptedCommand(TimeSpan.Zero, Direction.East, World.Scripting.CommandKind.Hop));
			for (int x = 0; x < 20; x++)
				jailedTalteroCommander.Add(new World.Scripting.ScriptedCommand(TimeSpan.Zero, Direction.East, World.Scripting.CommandKind.Move));
		}

		/// <summary>
		/// Scripts every other freed taltero with a west hop and an east move at random times,
		/// between 500 and 750 ms and then between 750 and 1000 ms, so they don't move in step,
		/// followed by 20 east moves.
		/// </summary>
		private void CommandOtherJailedTaltero(World.Elements.Player.TalteroNPC jailedTaltero)
		{
			World.Scripting.ElementCommander jailedTalteroCommander = new World.Scripting.ElementCommander(jailedTaltero);
			this.Director.AddCommander(jailedTalteroCommander);
			jailedTalteroCommander.Add(new World.Scripting.ScriptedCommand(RandomUtilities.GetRandom(TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(750)), Direction.West, World.Scripting.CommandKind.Hop));
			jailedTalteroCommander.Add(new World.Scripting.ScriptedCommand(RandomUtilities.GetRandom(TimeSpan.FromMilliseconds(750), TimeSpan.FromMilliseconds(1000)), Direction.East, World.Scripting.CommandKind.Move));
			for (int x = 0; x < 20; x++)
				jailedTalteroCommander.Add(new World.Scripting.ScriptedCommand(TimeSpan.Zero, Direction.East, World.Scripting.CommandKind.Move));
		}
	}
}
