/*
 * Plays the ending cutscene as a chain of timed callbacks on per-actor command queues. Start fades
 * in from black, finds the actors named "Wimble" and "Wark", and spawns six sleeping taltero NPCs.
 * Wimble's 7-second wait triggers CreateTurrets, the top turret's wait then triggers WarkArrives,
 * and Wark's wait then triggers Reunite, which ends by requesting the Victory scene. If the scene
 * is skipped instead, OnTransitionEnded picks the next scene once the closing fade-out finishes.
 */
using GalraLin;
using GalraLin.Kinds;
using Microsoft.Xna.Framework;
using TalteroAudio;
using Render.Actors;
using Render.Scenes.LevelSelection;
using Render.Scenes.Transitions;
using System;
using System.Collections.Generic;
using System.Linq;
using VisualCore;
using World.Maps;
using World.Scripting;


namespace Render.Scenes.Cutscenes
{
	public class EndingScene : CutScene
	{
		/// <summary>
		/// Kept so OnTransitionEnded can read and clear ForceShowIntro.
		/// </summary>
		private LevelGroupCollection _levelGroupCollection;
		/// <summary>
		/// Set only in Reunite's final callback. When set, OnDrawSceneCompleted calls
		/// ForceDrawScene instead of the base handling.
		/// </summary>
		private bool _forceDrawScene;
		private ElementCommander _wimbleCommander;
		private ElementCommander _warkCommander;
		private TurretActor _turretTop;
		private TurretActor _turretBottom;
		private ElementCommander _turretTopCommander;
		private ElementCommander _turretBottomCommander;
		/// <summary>
		/// Filled by Start in a fixed order. WakePorbles relies on that order through its index
		/// checks.
		/// </summary>
		private readonly List<ElementCommander> _talteroCommanders = new List<ElementCommander>();

		public override SceneType SceneType => SceneType.Ending;

		public EndingScene(LevelGroupCollection levelGroupCollection, ContentLoader contentLoader, Level level) : base(contentLoader, level)
		{
			// Skipping is allowed only when the current level is already solved.
			CanSkip = levelGroupCollection.CurrentLevel.LevelState == LevelState.Solved;
			_levelGroupCollection = levelGroupCollection;
			// StartIntroTransition later copies this black into ClearColor.
			LevelPainter.BackgroundColor = Color.Black;
		}

		public override void Start()
		{
			MusicCueRequest.Raise(MusicKind.Fanfare, reset: false);

			base.Start();
			StartIntroTransition();
			LevelPresenter.LevelPainter.SetLighting(Color.LightSkyBlue);

			var actors = LevelPainter.PaintableCollection.FindAll<VeltatiaActor>();
			// First throws if no actor has this exact name, so the map must contain both "Wimble"
			// and "Wark".
			var wimble = actors.Where(t => t.Name == "Wimble").First();
			var wark = actors.Where(t => t.Name == "Wark").First();

			_wimbleCommander = new ElementCommander(wimble.Element);
			Director.AddCommander(_wimbleCommander);
			_wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.ChangeFacing, null!));
			_wimbleCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.HoldWeapon, null!));
			// Queued after the facing and weapon commands, so the 7-second wait runs after them.
			// Its callback, CreateTurrets, starts the rest of the sequence.
			_wimbleCommander.Wait(TimeSpan.FromSeconds(7), CreateTurrets);

			// Moves Wark two columns east by scripted movement, passing the same point as both
			// arguments. For example, (10, 4) becomes (12, 4).
			Point walkTo = new Point(wark.Element.MapLocation.X + 2, wark.Element.MapLocation.Y);
			wark.Element.MoveLocation(walkTo, walkTo, MovementType.Scripted);
			_warkCommander = new ElementCommander(wark.Element);
			Director.AddCommander(_warkCommander);
			_warkCommander.Element.Facing = Direction.East;

			// The call order sets each commander's index, so Yellow (index 5) is the one that gets
			// the extra Select in WakePorbles.
			_talteroCommanders.Add(CreateSleepingTaltero("Gray", 2, 4));
			_talteroCommanders.Add(CreateSleepingTaltero("Pink", 3, 4));
			_talteroCommanders.Add(CreateSleepingTaltero("Green", 4, 6));
			_talteroCommanders.Add(CreateSleepingTaltero("Teal", 5, 7));
			_talteroCommanders.Add(CreateSleepingTaltero("Red", 2, 6));
			_talteroCommanders.Add(CreateSleepingTaltero("Yellow", 3, 7));
		}

		private void WakePorbles()
		{
			// Accumulated across the loop, so each taltero's burst delay and wait depend on its
			// position in the list.
			TimeSpan wait = TimeSpan.Zero;
			for (int i = 0; i < _talteroCommanders.Count; i++)
			{
				ElementCommander talteroCommander = _talteroCommanders[i];
				// Each burst is scheduled with the delay accumulated so far, so the first taltero
				// bursts at once and each later one 75 ms after the previous.
				talteroCommander.Add(new ScriptedCommand(wait, Direction.East, CommandKind.Burst, null!));

				// Only six sleeping porbles are created in Start, so indices run 0 to 5; i == 6 is
				// never reached and only the last taltero gets the extra backward Select.
				if (i == 5 || i == 6)
				{
					talteroCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Select, null!));
				}

				// The delay grows by 75 ms per taltero before use in the wait, so the first waits
				// 1.075 s and the sixth 1.45 s, staggering their departures.
				wait += TimeSpan.FromMilliseconds(75);
				talteroCommander.Wait(TimeSpan.FromSeconds(1) + wait, null!);
				// Two Select plus Walk pairs move each taltero two steps forward before it is
				// hidden.
				for (int s = 0; s < 2; s++)
				{
					talteroCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Select, null!));
					talteroCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move, null!));
				}
				talteroCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.RemoveFloor, null!));
			}
		}

		private void CreateTurrets()
		{
			// The music fades over one second while the talteros wake and the turrets enter.
			MusicFadeOutRequest.Raise(TimeSpan.FromSeconds(1));
			WakePorbles();

			// Wimble bursts after half a second, then moves west three times with a one-second
			// delay before the first move. It then holds its weapon facing east.
			_wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.5f), Direction.East, CommandKind.Burst, null!));
			_wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1f), Direction.West, CommandKind.Move, null!));
			_wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.0f), Direction.West, CommandKind.Move, null!));
			_wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.0f), Direction.West, CommandKind.Move, null!));
			_wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.0f), Direction.East, CommandKind.HoldWeapon, null!));

			// Both turrets spawn at x equal to the level width, one row above and three rows below
			// Wimble's Y as read when this runs. For example, Y = 5 gives rows 4 and 8.
			_turretTop = CreateTurret(LevelPainter.Level.SizeX, _wimbleCommander.Element.MapLocation.Y - 1, Direction.West);
			_turretTopCommander = new ElementCommander(_turretTop.Element);
			Director.AddCommander(_turretTopCommander);

			_turretBottom = CreateTurret(LevelPainter.Level.SizeX, _wimbleCommander.Element.MapLocation.Y + 3, Direction.West);
			_turretBottomCommander = new ElementCommander(_turretBottom.Element);
			Director.AddCommander(_turretBottomCommander);

			// Each turret walks four steps west and then attacks facing east.
			for (int i = 0; i < 4; i++)
			{
				_turretTopCommander.Walk(Direction.West, null!);
				_turretBottomCommander.Walk(Direction.West, null!);
			}

			_turretTopCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Attack, null!));
			_turretBottomCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Attack, null!));
			// Only the top turret's wait carries the next callback, so WarkArrives follows the top
			// turret's queue alone.
			_turretTopCommander.Wait(TimeSpan.FromSeconds(3), WarkArrives);
		}

		private void TurretsLeave()
		{
			// Both turrets replay the Attacking cue, then pause 0.8 seconds before leaving.
			_turretTop.Cue(new Cue(GameEvent.Attacking), true);
			_turretBottom.Cue(new Cue(GameEvent.Attacking), true);
			_turretTopCommander.Wait(TimeSpan.FromSeconds(0.8f), null!);
			_turretBottomCommander.Wait(TimeSpan.FromSeconds(0.8f), null!);
			_turretTopCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.RemoveFloor, null!));
			_turretBottomCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.RemoveFloor, null!));

			// They walk five steps east, one more than the four they took coming in.
			for (int i = 0; i < 5; i++)
			{
				_turretTopCommander.Walk(Direction.East, null!);
				_turretBottomCommander.Walk(Direction.East, null!);
			}
		}

		private void WarkArrives()
		{
			_wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(1f), Direction.East, CommandKind.Burst, null!));
			// Wark walks seven steps east and attacks, then its one-second wait calls Reunite.
			for (int i = 0; i < 7; i++)
			{
				_warkCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move, null!));
			}

			_warkCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.0f), Direction.East, CommandKind.Attack, null!));
			_warkCommander.Wait(TimeSpan.FromSeconds(1), Reunite);
		}

		private void Reunite()
		{
			// The turrets' exit is queued first, so they leave while Wimble's closing commands
			// play out.
			TurretsLeave();
			_wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(2f), Direction.East, CommandKind.RemoveFloor, null!));

			_wimbleCommander.Wait(TimeSpan.FromSeconds(1f), null!);
			_wimbleCommander.Move(Direction.East, null!);

			_wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.0f), Direction.East, CommandKind.RemoveFloor, null!));
			_wimbleCommander.Wait(TimeSpan.FromSeconds(1f), null!);
			// A zero-length wait whose callback runs only after Wimble's earlier queued commands.
			// The flag is set before the Victory request so that the remaining draw goes through
			// ForceDrawScene.
			_wimbleCommander.Wait(TimeSpan.FromSeconds(0f), delegate
			{
				_forceDrawScene = true;
				RequestNewScene(SceneType.Victory);
			});
		}

		protected override void OnDrawSceneCompleted()
		{
			// Chooses the draw-completion path from the flag set in Reunite.
			if (_forceDrawScene)
			{
				ForceDrawScene();
			}
			else
			{
				base.OnDrawSceneCompleted();
			}
		}

		private void StartIntroTransition()
		{
			// Clearing with the same black as the background keeps the fade-in from showing a
			// different edge color.
			ClearColor = LevelPainter.BackgroundColor;

			var fade = new FadeTransition();
			// A two-second fade in from black.
			StartTransition(fade, new TimeSpan(0, 0, 2), TransitionKind.In, Color.Black);
		}

		protected override void OnTransitionEnded(Transition oldTransition)
		{
			// The level, main menu or skip handling runs only when the closing fade of a skip
			// ends, never when the intro fade-in ends.
			if (oldTransition.Kind == TransitionKind.Out)
			{
				ClearColor = Color.Black;

				// Menu music is cued for every closing fade, whichever scene follows.
				MusicCueRequest.Raise(MusicKind.Menu, reset: false);

				if (IsSkipping)
				{
					RequestNewScene(SceneType.MainMenu);
				}
				else if (_levelGroupCollection.ForceShowIntro)
				{
					// ForceShowIntro is cleared after the Level request, so it applies to one
					// ending only.
					RequestNewScene(SceneType.Level);
					_levelGroupCollection.ForceShowIntro = false;
				}
				else
				{
					RequestNewScene(SceneType.MainMenu);
				}
			}

			// The base handling runs for both the intro and closing transitions.
			base.OnTransitionEnded(oldTransition);
		}

		private ElementCommander CreateSleepingTaltero(string color, int xPosition, int yPosition)
		{
			// The color is joined with "TalteroNPC" for both name arguments, so "Gray" becomes
			// "GrayTalteroNPC". The actor faces west and plays the Idle cue until WakePorbles
			// queues its burst.
			var actor = CreateActor(color + "TalteroNPC", xPosition, yPosition, Direction.West, color + "TalteroNPC", suppressSounds: false);
			actor.Cue(new Cue(GameEvent.Idle), true);

			ElementCommander commander = new ElementCommander(actor.Element);
			Director.AddCommander(commander);

			return commander;
		}

		/// <summary>
		/// Adds nothing beyond the base disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
