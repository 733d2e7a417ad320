/*
 * Plays a scripted sabotage ending over the finished level. After an opening half-second wait it
 * gathers the explodeable paintables, guards and players into random collections, scripts every
 * guard to wait, scream and run to the nearer side of the map, and scripts every player to wait
 * and scream. From then on, one random explodeable is removed and exploded every 250 ms, with
 * explosion particles and, about half the time, fire. After the last one, chaos music is requested
 * and players celebrate and walk off east. Seven seconds after the final explosion tick, the
 * inherited alpha fade starts, and its completion is handled by the base scene.
 */
namespace Render.Scenes.VictoryScenes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Actors;
    using GalraLin;
    using GalraLin.Kinds;
    using ContentManagement;
    using Events;
    using global::Layout;
    using LevelSelection;
    using Microsoft.Xna.Framework;
    using TalteroAudio;
    using Transitions;
    using UIs;
    using VisualCore;
    using VisualCore.Particles;
    using World.Elements;
    using World.Elements.Events;
    using World.Elements.Player;
    using World.Scripting;
    using World.Elements.Enemies;

    /// <summary>
    /// A victory scene that plays a victory for the destroyer of worlds :(.
    /// With a waiting time displays a victory scene accordingly
    /// </summary>
    public class SabotageVictoryScene : VictoryScene
    {
        /// <summary>
        /// Also used as the wait before the guards and players scream, so their screams line up
        /// with the first explosion.
        /// </summary>
        private TimeSpan _timeBetweenExplosions = TimeSpan.FromMilliseconds(250);
        private TimeSpan _timeTilNextExplosion;
        /// <summary>
        /// Acts as the phase flag as well: while it is above zero, UpdateScene runs only the setup
        /// countdown.
        /// </summary>
        private TimeSpan _timeTilExplosionsStart = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// Pushed back to seven seconds on each update while explosions remain, so it only counts
        /// down once they are finished.
        /// </summary>
        private TimeSpan _timeTilFade;
        private List<ParticleDefinition> _explosionParticles = new List<ParticleDefinition>();
        private List<ParticleDefinition> _fireParticles = new List<ParticleDefinition>();
        private RandomCollection<Veltatia> _players;
        private RandomCollection<IExplodeable> _explodeables;
        private RandomCollection<Guard> _guards;
        private RandomCollection<Element> _blocksAndFans;

        public SabotageVictoryScene(LevelScene activeLevelScene, LevelGroupCollection levelGroupCollection) : base(activeLevelScene, levelGroupCollection)
        {
            // Each list holds a single definition, fetched by name through a resource request
            // event.
            _explosionParticles.Add(ResourceRequestedEventArgs.Raise<ParticleDefinition>("ExplosionBase"));
            _fireParticles.Add(ResourceRequestedEventArgs.Raise<ParticleDefinition>("LavaFire"));
        }

        public override void UpdateScene(GameTime gameTime)
        {
            base.UpdateScene(gameTime);

            if (_timeTilExplosionsStart > TimeSpan.Zero)
            {
                _timeTilExplosionsStart -= gameTime.ElapsedGameTime;
                if (_timeTilExplosionsStart <= TimeSpan.Zero)
                {
                    // Clamping to zero keeps the setup branch from running again and discards any
                    // overshoot from a long frame.
                    _timeTilExplosionsStart = TimeSpan.Zero;
                    _timeTilNextExplosion = _timeBetweenExplosions;
                    _timeTilFade = TimeSpan.FromSeconds(7);
                    // Explodeables come from the painted paintables, while guards and players come
                    // from the level's elements.
                    _explodeables = new RandomCollection<IExplodeable>(this.LevelPainter.PaintableCollection.Paintables.OfType<IExplodeable>());
                    _guards = new RandomCollection<Guard>(this.LevelPainter.Level.Elements.OfType<Guard>());
                    _players = new RandomCollection<Veltatia>(this.LevelPainter.Level.Elements.OfType<Veltatia>());

                    for (int i = 0; i < _guards.Count; i++)
                    {
                        ElementCommander elementCommander = new ElementCommander(_guards[i]);
                        Director.AddCommander(elementCommander);
                        // Each guard waits one explosion interval, screams, then gets the flee
                        // moves queued by GuardFlee.
                        elementCommander.Add(new ScriptedCommand(_timeBetweenExplosions, Direction.None, CommandKind.Wait));
                        elementCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.None, CommandKind.Scream));
                        GuardFlee(elementCommander);
                    }

                    for (int i = 0; i < _players.Count; i++)
                    {
                        ElementCommander elementCommander = new ElementCommander(_players[i]);
                        Director.AddCommander(elementCommander);
                        // Players wait while keeping their current facing, then scream; they
                        // receive no moves until the explodeables run out.
                        elementCommander.Add(new ScriptedCommand(_timeBetweenExplosions, _players[i].Facing, CommandKind.Wait));
                        elementCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.None, CommandKind.Scream));
                    }
                }

                // Returning here means the first explosion countdown only starts on the next
                // frame.
                return;
            }

            // An empty level still has to reach the fade. If there are no explodeables, this
            // branch is skipped, and the fade delay set when the opening wait ended counts down.
            if (_explodeables.Count > 0)
            {
                if (_timeTilNextExplosion > TimeSpan.Zero)
                {
                    _timeTilNextExplosion -= gameTime.ElapsedGameTime;
                    if (_timeTilNextExplosion <= TimeSpan.Zero)
                    {
                        // Parity is checked before removal, so every other explosion shakes: with
                        // 6 left it shakes, with 5 it does not.
                        if (_explodeables.Count % 2 == 0)
                        {
                            ShakeScreenEventArgs.Raise(ScreenShakeType.Heavy);
                        }
                        _timeTilNextExplosion = _timeBetweenExplosions;
                        // RemoveRandom takes the element out of the collection, so each
                        // explodeable goes off once and Count falls to zero.
                        var elem = _explodeables.RemoveRandom();
                        elem.Explode();
                        ParticleCuedEventArgs.Raise(elem as PaintableBase, new Cue(GameEvent.Exploded), _explosionParticles);
                        // GetRandom(0, 1) is compared with zero, so fire follows roughly half of
                        // the explosions; the upper bound is inclusive.
                        if (RandomUtilities.GetRandom(0, 1) == 0)
                        {
                            ParticleCuedEventArgs.Raise(elem as PaintableBase, new Cue(GameEvent.Exploded), _fireParticles);
                        }
                    }

                    // Checked in the same frame as the last removal, so the ending is set up right
                    // after the final explosion.
                    if (_explodeables.Count == 0)
                    {
                        MusicCueRequest.Raise(MusicKind.Chaos);

                        for (int i = 0; i < _players.Count; i++)
                        {
                            var playerCommander = Director.FindCommander(_players[i]);
                            playerCommander.Add(new ScriptedCommand(TimeSpan.Zero, _players[i].Facing, CommandKind.Celebrate));
                            // A second celebrate, lasting a random five to six seconds facing
                            // east, comes before the walk east that PlayerLeave queues.
                            playerCommander.Add(new ScriptedCommand(RandomUtilities.GetRandom(TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(6)), Direction.East, CommandKind.Celebrate));
                            this.PlayerLeave(playerCommander);
                        }
                    }

                    // Runs on every update while explosions are pending, so the fade countdown
                    // effectively starts from the final tick.
                    _timeTilFade = TimeSpan.FromSeconds(7);
                }

                return;
            }

            if (_timeTilFade > TimeSpan.Zero)
            {
                _timeTilFade -= gameTime.ElapsedGameTime;
                if (_timeTilFade <= TimeSpan.Zero)
                {
                    _timeTilFade = TimeSpan.Zero;
                    // Fades the level from alpha 1 to 0 over one second; the base class reacts to
                    // its completion by showing level selection.
                    this.AlphaOverTime.Start(new TimeSpan(0, 0, 0, 1), 1, 0, ValueOverTimeMovementType.Go, 1);
                }
            }
        }

        /// <summary>
        /// Guards right of the map's middle flee east, the others west: with SizeX 16 the midpoint
        /// is 8, so X 9 and up go east and X 8 goes west.
        /// </summary>
        public void GuardFlee(ElementCommander elementCommander)
        {
            var direction = Direction.West;
            if (elementCommander.Element.MapLocation.X > this.LevelPainter.Level.SizeX / 2)
            {
                direction = Direction.East;
            }

            // One half-second move followed by 20 zero-duration moves gives 21 steps in the chosen
            // direction.
            elementCommander.Add(new ScriptedCommand(TimeSpan.FromSeconds(0.5), direction, CommandKind.Move));
            for (int i = 0; i < 20; i++)
            {
                elementCommander.Add(new ScriptedCommand(TimeSpan.Zero, direction, CommandKind.Move));
            }
        }

        /// <summary>
        /// Queues 20 zero-duration moves east after whatever is already scripted, such as the
        /// celebrations.
        /// </summary>
        public void PlayerLeave(ElementCommander elementCommander)
        {
            for (int i = 0; i < 20; i++)
            {
                elementCommander.Add(new ScriptedCommand(TimeSpan.Zero, Direction.East, CommandKind.Move));
            }
        }
    }
}
