/*
 * Plays the scripted ending of the final level, then moves on to the ending montage. Start finds
 * the level's actors and spawns four guards and four turrets just past the left and right map
 * edges. It then queues the first timed steps on Wark's commander. Each step method queues the
 * next, through EnemiesStart, WarkSend and the turret and blast beats, until TransitionOut fades
 * to white. All timing runs through ElementCommander queues registered with Director, so Start
 * must create the commander fields before any step runs.
 */
using GalraLin;
using Layout;
using Microsoft.Xna.Framework;
using Render.Actors;
using Render.ContentManagement;
using Render.Scenes.Events;
using Render.Scenes.LevelSelection;
using Render.Scenes.Transitions;
using Render.Scenes.UIs;
using System;
using System.Linq;
using VisualCore;
using VisualCore.Definitions;
using VisualCore.Particles;
using VisualCore.Painting;
using World.Scripting;

namespace Render.Scenes.VictoryScenes
{
    /// <summary>
    /// Victory-type scene for the last level. It draws the finished level through its own presenter
    /// and drives the actors with queued commands instead of player input.
    /// </summary>
    public class LastLevelFinishScene : LevelFinishScene
    {
        /// <summary>
        /// Centred presenter bound to the inherited LevelPainter. The constructor adds it to the
        /// core layout panel.
        /// </summary>
        private LevelPresenter _levelPresenter;

        /// <summary>
        /// Found once in Start. Its map row sets the rows of every spawned guard and turret, and
        /// WarkSend calls its Send.
        /// </summary>
        private SingularityActor _singularityActor;
        /// <summary>
        /// Paintable named MainScreenFlicker, or null if the level has none. HorrifyScreen cues it
        /// directly, so the level needs one by then.
        /// </summary>
        private PaintableObject _mainScreen;

        /// <summary>
        /// Guards spawned by CreateEnemies at x = -_guardStartOffset on the left and SizeX - 1 +
        /// _guardStartOffset on the right. Each side has one on the singularity's row plus 2 (top)
        /// and one on its row plus 4 (bottom).
        /// </summary>
        private Actor _guardTopLeft;
        private Actor _guardBottomLeft;
        private Actor _guardTopRight;
        private Actor _guardBottomRight;

        /// <summary>
        /// One commander per guard, registered with Director. Scripted moves, facing changes and
        /// the WarkSend callback are queued on these.
        /// </summary>
        private ElementCommander _guardTopLeftCommander;
        private ElementCommander _guardBottomLeftCommander;
        private ElementCommander _guardTopRightCommander;
        private ElementCommander _guardBottomRightCommander;

        /// <summary>
        /// Turrets placed like the guards but with _turretStartOffset, so each sits two columns
        /// nearer the map than the guard on its row.
        /// </summary>
        private TurretActor _turretTopLeft;
        private TurretActor _turretBottomLeft;
        private TurretActor _turretTopRight;
        private TurretActor _turretBottomRight;

        /// <summary>
        /// One commander per turret. The top-left one also carries the off-screen blast sequence.
        /// </summary>
        private ElementCommander _turretTopLeftCommander;
        private ElementCommander _turretBottomLeftCommander;
        private ElementCommander _turretTopRightCommander;
        private ElementCommander _turretBottomRightCommander;

        /// <summary>
        /// Commanders for the two named VeltatiaActors. Wark's queue carries the scene's main
        /// sequence of delayed callbacks.
        /// </summary>
        private ElementCommander _warkCommander;
        private ElementCommander _wimbleCommander;

        /// <summary>
        /// Edge tiles at column 0 and column SizeX - 1, row SizeY / 2 + 1, where the off-screen
        /// blast particles are cued. Each is null if that cell's VisualData is not a PaintableTile.
        /// </summary>
        private PaintableTile _laserBlastTileLeft;
        private PaintableTile _laserBlastTileRight;

        /// <summary>
        /// Particle definitions requested by resource name in Start and released by this scene's
        /// Dispose.
        /// </summary>
        private ParticleDefinition _laserBlastLeft;
        private ParticleDefinition _laserBlastRight;

        /// <summary>
        /// Columns beyond the map edge where units spawn. With SizeX 20, guards start at -3 and 22
        /// and turrets at -1 and 20.
        /// </summary>
        private int _guardStartOffset = 3;
        private int _turretStartOffset = 1;

        /// <summary>
        /// Number of Walk steps queued per unit in EnemiesStart and per turret in TurretsLeave.
        /// </summary>
        private int _moveCount = 4;

        public override SceneType SceneType => SceneType.Victory;

        /// <summary>
        /// Uses the level's background colour as the clear colour. It adds a centred presenter,
        /// bound to the inherited LevelPainter, to the core panel so the level is drawn in this
        /// scene's layout.
        /// </summary>
        public LastLevelFinishScene(LevelScene activeLevelScene, LevelGroupCollection levelGroupCollection) : base(activeLevelScene, levelGroupCollection)
        {
            ClearColor = LevelPainter.BackgroundColor;
            _levelPresenter = new LevelPresenter();
            _levelPresenter.HorizontalJustification = GalraLin.HorizontalJustification.Center;
            _levelPresenter.LevelPainter = LevelPainter;
            LayoutManager.CorePanel.AddChild(_levelPresenter);
        }

        /// <summary>
        /// Collects actors from the painted level, builds the scripted units and queues the opening
        /// steps. Turret movement is switched off only on turrets already in the paintable
        /// collection here, because the ToList runs before CreateEnemies adds the new turrets.
        /// </summary>
        public override void Start()
        {
            _singularityActor = LevelPainter.PaintableCollection.Find<SingularityActor>();
            LevelPainter.PaintableCollection.Paintables.OfType<TurretActor>().ToList().ForEach(t => t.IsTurretMovingEnabled = false);
            _mainScreen = LevelPainter.PaintableCollection.Paintables.Where(t => t.Name == "MainScreenFlicker").FirstOrDefault();

            var boboes = LevelPainter.PaintableCollection.FindAll<VeltatiaActor>();
            // First throws when no VeltatiaActor has this name, so the level must contain both Wark
            // and Wimble.
            VeltatiaActor warkActor = boboes.Where(t => t.Name == "Wark").First();
            VeltatiaActor wimbleActor = boboes.Where(t => t.Name == "Wimble").First();

            _warkCommander = new ElementCommander(warkActor.Element);
            _wimbleCommander = new ElementCommander(wimbleActor.Element);

            Director.AddCommander(_warkCommander);
            Director.AddCommander(_wimbleCommander);

            // Must follow the singularity lookup, since spawn rows come from its map location. It
            // must also come before WarkWait, whose callbacks use the guard and turret commanders.
            CreateEnemies();
            WarkWait();

            _laserBlastLeft = ResourceRequestedEventArgs.Raise<ParticleDefinition>("LaserBlastOffscreenLeft");
            _laserBlastRight = ResourceRequestedEventArgs.Raise<ParticleDefinition>("LaserBlastOffscreenRight");

            // Integer middle row plus one: SizeY 15 gives row 8, and SizeY 10 gives row 6.
            _laserBlastTileLeft = LevelPainter.Level[new Point(0, LevelPainter.Level.SizeY / 2 + 1)].VisualData as PaintableTile;
            _laserBlastTileRight = LevelPainter.Level[new Point(LevelPainter.Level.SizeX - 1, LevelPainter.Level.SizeY / 2 + 1)].VisualData as PaintableTile;
        }

        /// <summary>
        /// Last step queued by WarkSend. It switches the clear colour to white and starts a
        /// 2-second fade out to white, and OnTransitionEnded continues once it completes.
        /// </summary>
        public void TransitionOut()
        {
            ClearColor = Color.White;

            var fadeTransition = new FadeTransition();
            StartTransition(fadeTransition, TimeSpan.FromMilliseconds(2000), TransitionKind.Out, Color.White);
        }

        /// <summary>
        /// Base handling runs first. Only an Out transition, like the fade started by
        /// TransitionOut, moves on to the ending montage; an incoming transition leaves the scene
        /// running.
        /// </summary>
        protected override void OnTransitionEnded(Transition oldTransition)
        {
            base.OnTransitionEnded(oldTransition);
            if (oldTransition.Kind == TransitionKind.Out)
            {
                RequestNewScene(SceneType.EndingMontage);
            }
        }

        /// <summary>
        /// Spawns the eight units as mirrored pairs and registers one commander each with Director.
        /// With the singularity on row 5 and SizeX 20, guards go to (-3,7), (-3,9), (22,7) and
        /// (22,9), and turrets to (-1,7), (-1,9), (20,7) and (20,9).
        /// </summary>
        private void CreateEnemies()
        {
            _guardTopLeft = CreateActor("Guard", 0 - _guardStartOffset, _singularityActor.Element.MapLocation.Y + 2, Direction.West,
                null, true);
            _guardTopLeftCommander = new ElementCommander(_guardTopLeft.Element);
            Director.AddCommander(_guardTopLeftCommander);

            _guardBottomLeft = CreateActor("Guard", 0 - _guardStartOffset, _singularityActor.Element.MapLocation.Y + 4, Direction.West,
                null, true);
            _guardBottomLeftCommander = new ElementCommander(_guardBottomLeft.Element);
            Director.AddCommander(_guardBottomLeftCommander);

            _guardTopRight = CreateActor("Guard", LevelPainter.Level.SizeX - 1 + _guardStartOffset, _singularityActor.Element.MapLocation.Y + 2, Direction.East,
                null, true);
            _guardTopRightCommander = new ElementCommander(_guardTopRight.Element);
            Director.AddCommander(_guardTopRightCommander);

            _guardBottomRight = CreateActor("Guard", LevelPainter.Level.SizeX - 1 + _guardStartOffset, _singularityActor.Element.MapLocation.Y + 4, Direction.East,
                null, true);
            _guardBottomRightCommander = new ElementCommander(_guardBottomRight.Element);
            Director.AddCommander(_guardBottomRightCommander);

            _turretTopLeft = CreateTurret(0 - _turretStartOffset, _singularityActor.Element.MapLocation.Y + 2, Direction.West);
            _turretTopLeftCommander = new ElementCommander(_turretTopLeft.Element);
            Director.AddCommander(_turretTopLeftCommander);

            _turretBottomLeft = CreateTurret(0 - _turretStartOffset, _singularityActor.Element.MapLocation.Y + 4, Direction.West);
            _turretBottomLeftCommander = new ElementCommander(_turretBottomLeft.Element);
            Director.AddCommander(_turretBottomLeftCommander);

            _turretTopRight = CreateTurret(LevelPainter.Level.SizeX - 1 + _turretStartOffset, _singularityActor.Element.MapLocation.Y + 2, Direction.East);
            _turretTopRightCommander = new ElementCommander(_turretTopRight.Element);
            Director.AddCommander(_turretTopRightCommander);

            _turretBottomRight = CreateTurret(LevelPainter.Level.SizeX - 1 + _turretStartOffset, _singularityActor.Element.MapLocation.Y + 4, Direction.East);
            _turretBottomRightCommander = new ElementCommander(_turretBottomRight.Element);
            Director.AddCommander(_turretBottomRightCommander);
        }

        /// <summary>
        /// Queues the opening steps on Wark's commander with delays of 1, 3 and 1 seconds: level
        /// waking, lighting reset, then the units starting.
        /// </summary>
        private void WarkWait()
        {
            _warkCommander.Wait(TimeSpan.FromSeconds(1), WakeScreen);
            _warkCommander.Wait(TimeSpan.FromSeconds(3), TurnOnLights);
            _warkCommander.Wait(TimeSpan.FromSeconds(1), EnemiesStart);
        }

        /// <summary>
        /// Turns Wark east and Wimble west. Every guard and turret then gets _moveCount Walk steps
        /// in its side's direction (west on the left, east on the right), followed by a zero-length
        /// Wait, and the turrets also get WatchForContact.
        /// </summary>
        private void EnemiesStart()
        {
            _warkCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0), Direction.East, CommandKind.ChangeFacing));
            _wimbleCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0), Direction.West, CommandKind.ChangeFacing));

            for (int i = 0; i < _moveCount; i++)
            {
                _guardTopLeftCommander.Walk(Direction.West);
                _guardBottomLeftCommander.Walk(Direction.West);
                _guardTopRightCommander.Walk(Direction.East);
                _guardBottomRightCommander.Walk(Direction.East);

                _turretTopLeftCommander.Walk(Direction.West);
                _turretBottomLeftCommander.Walk(Direction.West);
                _turretTopRightCommander.Walk(Direction.East);
                _turretBottomRightCommander.Walk(Direction.East);
            }

            _guardTopLeftCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Wait));
            _guardBottomLeftCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Wait));
            _guardTopRightCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Wait));
            _guardBottomRightCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Wait));

            _turretTopLeftCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Wait));
            _turretBottomLeftCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Wait));
            _turretTopRightCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Wait));
            _turretBottomRightCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Wait));

            _turretTopLeftCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WatchForContact));
            _turretBottomLeftCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WatchForContact));
            _turretTopRightCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.WatchForContact));
            _turretBottomRightCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.WatchForContact));

            // The next stage is queued on the top-left guard's commander, not Wark's, so it sits
            // behind that guard's walk and wait commands.
            _guardTopLeftCommander.Wait(TimeSpan.FromSeconds(1), WarkSend);
        }

        private void WakeScreen()
        {
            // Cues Waking on every paintable in the level.
            LevelPainter.CueAll(new Cue(GameEvent.Waking));
        }

        /// <summary>
        /// Unlike the level-wide cues, this targets only the main screen paintable and restarts its
        /// animation.
        /// </summary>
        private void HorrifyScreen()
        {
            _mainScreen.Cue(new Cue(GameEvent.Horrified), resetAnimation: true);
        }

        private void ShowStatic()
        {
            // Level-wide cue, like WakeScreen and ShowWark.
            LevelPainter.CueAll(new Cue(GameEvent.Static));
        }

        private void ShowWark()
        {
            LevelPainter.CueAll(new Cue(GameEvent.Wark));
        }

        private void TurnOnLights()
        {
            // Resets the painter's lighting. It is queued between WakeScreen and EnemiesStart.
            LevelPainter.ResetLighting();
        }

        /// <summary>
        /// Left-side turrets get SlowlyTurnLeft and right-side ones SlowlyTurnRight, each with its
        /// animation restarted.
        /// </summary>
        private void TurretsTurn()
        {
            _turretBottomLeft.Cue(new Cue(GameEvent.SlowlyTurnLeft), resetAnimation: true);
            _turretTopLeft.Cue(new Cue(GameEvent.SlowlyTurnLeft), resetAnimation: true);

            _turretBottomRight.Cue(new Cue(GameEvent.SlowlyTurnRight), resetAnimation: true);
            _turretTopRight.Cue(new Cue(GameEvent.SlowlyTurnRight), resetAnimation: true);
        }

        /// <summary>
        /// Each turret dry-fires once toward the far side: the left pair east, the right pair west.
        /// The shots are staggered by delays of 0, 0.03, 0.1 and 0.05 seconds on separate
        /// commanders rather than fired together.
        /// </summary>
        private void TurretsFire()
        {
            _turretTopLeftCommander.Wait(TimeSpan.FromSeconds(0), () => _turretTopLeft.DryFire(Direction.East));
            _turretBottomLeftCommander.Wait(TimeSpan.FromSeconds(0.03), () => _turretBottomRight.DryFire(Direction.West));
            _turretTopRightCommander.Wait(TimeSpan.FromSeconds(0.1), () => _turretTopRight.DryFire(Direction.West));
            _turretBottomRightCommander.Wait(TimeSpan.FromSeconds(0.05), () => _turretBottomLeft.DryFire(Direction.East));
        }

        /// <summary>
        /// Queues a Move opposite to the one queued in WarkSend (east on the left, west on the
        /// right), then _moveCount Walk steps the same way.
        /// </summary>
        private void TurretsLeave()
        {
            _turretTopLeftCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            _turretBottomLeftCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            _turretTopRightCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            _turretBottomRightCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));

            for (int i = 0; i < _moveCount; i++)
            {
                _turretTopLeftCommander.Walk(Direction.East);
                _turretBottomLeftCommander.Walk(Direction.East);
                _turretTopRightCommander.Walk(Direction.West);
                _turretBottomRightCommander.Walk(Direction.West);
            }
        }

        /// <summary>
        /// Turrets watch for contact in the reversed direction. Each guard then changes facing
        /// after 0.5 seconds and runs CursorLeft commands.
        /// </summary>
        private void TurretsChargeAgainstGuards()
        {
            _turretTopLeftCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.WatchForContact));
            _turretBottomLeftCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.WatchForContact));
            _turretTopRightCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WatchForContact));
            _turretBottomRightCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.WatchForContact));

            _guardTopLeftCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.5), Direction.West, CommandKind.ChangeFacing));
            _guardBottomLeftCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.5), Direction.West, CommandKind.ChangeFacing));
            _guardTopRightCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.5), Direction.East, CommandKind.ChangeFacing));
            _guardBottomRightCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.5), Direction.East, CommandKind.ChangeFacing));

            // First CursorLeft per guard, after a per-guard delay of 0.1, 0.15, 0.1 or 0.2
            // seconds.
            _guardTopLeftCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.1), Direction.East, CommandKind.CursorLeft));
            _guardBottomLeftCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.15), Direction.East, CommandKind.CursorLeft));
            _guardTopRightCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.1), Direction.West, CommandKind.CursorLeft));
            _guardBottomRightCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.2), Direction.West, CommandKind.CursorLeft));

            // Five more CursorLeft commands per guard with no delay, six in all with the delayed
            // one.
            for (int i = 0; i < 5; i++)
            {
                _guardTopLeftCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0), Direction.East, CommandKind.CursorLeft));
                _guardBottomLeftCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0), Direction.East, CommandKind.CursorLeft));
                _guardTopRightCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0), Direction.West, CommandKind.CursorLeft));
                _guardBottomRightCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0), Direction.West, CommandKind.CursorLeft));
            }
        }

        /// <summary>
        /// Fires the singularity, then queues the rest of the ending on Wark's commander. The nine
        /// delays add up to 23 seconds (1+4+4+4+1+2+1+2+4) before TransitionOut is requested.
        /// </summary>
        private void WarkSend()
        {
            _singularityActor.Send();

            _warkCommander.Wait(TimeSpan.FromSeconds(1), HorrifyScreen);
            _warkCommander.Wait(TimeSpan.FromSeconds(4), ShowStatic);
            _warkCommander.Wait(TimeSpan.FromSeconds(4), ShowWark);
            _warkCommander.Wait(TimeSpan.FromSeconds(4), TurretsTurn);
            _warkCommander.Wait(TimeSpan.FromSeconds(1), TurretsChargeAgainstGuards);
            _warkCommander.Wait(TimeSpan.FromSeconds(2), TurretsFire);
            _warkCommander.Wait(TimeSpan.FromSeconds(1), TurretsLeave);
            _warkCommander.Wait(TimeSpan.FromSeconds(2), ShowOffScreenBlasts);
            _warkCommander.Wait(TimeSpan.FromSeconds(4), TransitionOut);

            // Each turret also gets a Move in its side's direction (west on the left, east on the
            // right) and a zero-length Wait. TurretsLeave later queues the opposite Move.
            _turretTopLeftCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            _turretBottomLeftCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Move));
            _turretTopRightCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            _turretBottomRightCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));

            _turretTopLeftCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Wait));
            _turretBottomLeftCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.West, CommandKind.Wait));
            _turretTopRightCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Wait));
            _turretBottomRightCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Wait));
        }

        /// <summary>
        /// Six blasts, three per side, in the order left, right, right, left, left, right. Their
        /// delays are 0, 0.5, 0.2, 0.4, 0.4 and 0.2 seconds, 1.7 seconds in total, and all are
        /// queued only on the top-left turret's commander.
        /// </summary>
        private void ShowOffScreenBlasts()
        {
            _turretTopLeftCommander.Wait(TimeSpan.FromSeconds(0), () => ShowLeftBlast());
            _turretTopLeftCommander.Wait(TimeSpan.FromSeconds(0.5), () => ShowRightBlast());
            _turretTopLeftCommander.Wait(TimeSpan.FromSeconds(0.2), () => ShowRightBlast());
            _turretTopLeftCommander.Wait(TimeSpan.FromSeconds(0.4), () => ShowLeftBlast());
            _turretTopLeftCommander.Wait(TimeSpan.FromSeconds(0.4), () => ShowLeftBlast());
            _turretTopLeftCommander.Wait(TimeSpan.FromSeconds(0.2), () => ShowRightBlast());
        }

        /// <summary>
        /// Cues the left blast particle on the left edge tile with a Firing cue and raises a light
        /// screen shake. ShowRightBlast mirrors it on the right tile.
        /// </summary>
        private void ShowLeftBlast()
        {
            _laserBlastTileLeft.VisualManager.CueParticle(_laserBlastLeft, new Cue(GameEvent.Firing), _laserBlastTileLeft);
            ShakeScreenEventArgs.Raise(ScreenShakeType.Light);
        }

        private void ShowRightBlast()
        {
            _laserBlastTileRight.VisualManager.CueParticle(_laserBlastRight, new Cue(GameEvent.Firing), _laserBlastTileRight);
            ShakeScreenEventArgs.Raise(ScreenShakeType.Light);
        }

        /// <summary>
        /// Releases only the two particle definitions loaded in Start, and nulls each field so a
        /// repeat call skips it. The base class is disposed last, whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_laserBlastLeft != null)
                {
                    _laserBlastLeft.Dispose();
                    _laserBlastLeft = null;
                }

                if (_laserBlastRight != null)
                {
                    _laserBlastRight.Dispose();
                    _laserBlastRight = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
