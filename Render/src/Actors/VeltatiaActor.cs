/*
 * Drives the player character's visuals: hopping, eating and chewing, being pushed, swimming,
 * dripping after leaving water, idle impatience, spitting out eaten food, and death effects.
 * Element events (surface change, failed move, move start and finish, destruction) and aggregator
 * events (objective failed, global soak, another player destroyed, character switched) set flags
 * and timers. Update advances those timers each frame, and OnAnimationEnded reads the flags to
 * choose the next animation. Swimming has two phases: after entering water from land,
 * _timeTilEmerge counts down, then the actor surfaces and bobs on a sine-driven Floor. Undo clears
 * the transient state and re-cues a resting pose.
 */
using System;
using System.Linq;
using GalraLin;
using GalraLin.Events;
using GalraLin.Flows;
using GalraLin.Kinds;
using Microsoft.Xna.Framework;
using VisualCore;
using VisualCore.Animation;
using VisualCore.Definitions;
using VisualCore.Events;
using VisualCore.Particles;
using VisualCore.Random;
using World;
using World.Elements;
using World.Elements.Events;
using World.Elements.Player;
using World.Scripting;
using GameEvent = GalraLin.GameEvent;

namespace Render.Actors
{
    public class VeltatiaActor :Actor
    {
        /// <summary>
        /// Grows only while the Veltatia is on land and standing still. Once it passes
        /// GlobalTimeSpans.ImpatientTime it latches _isImpatient.
        /// </summary>
        private TimeSpan _idleTime = TimeSpan.Zero;
        /// <summary>
        /// Set when a move between two liquid tiles ends. Update then cues SwimmingEnded once the
        /// Veltatia is idle, and clears the flag.
        /// </summary>
        private bool _moveFinishedWhileSwimming = false;
        /// <summary>
        /// True from stepping onto an edible tile until the EatingEnded animation finishes. Puke,
        /// undo, submersion and destruction also clear it. It selects the HoppingWithFood and
        /// EatingEnded cues.
        /// </summary>
        private bool _isChewing = false;
        private bool _isImpatient = false;

        /// <summary>
        /// _drippingTimeRemaining is the whole dripping period after leaving water or being soaked.
        /// _drippingTimeNextInterval counts down to the next Dripped cue within that period.
        /// </summary>
        private TimeSpan _drippingTimeRemaining = TimeSpan.Zero;
        private TimeSpan _drippingTimeNextInterval = TimeSpan.Zero;

        /// <summary>
        /// Delay before a Veltatia that has just entered water surfaces and starts swim-bobbing. Zero
        /// means it is already surfaced.
        /// </summary>
        private TimeSpan _timeTilEmerge = TimeSpan.Zero;

        /// <summary>
        /// Phase origin, in seconds, for the bobbing sine in Update.
        /// </summary>
        private double _submergeStartTime = 0f;

        /// <summary>
        /// Each killer removes one family of particles: the waterline particles from
        /// SwimmingEmerged, and the shake-off particles from ShakeWater.
        /// </summary>
        private ParticleKiller _waterlineParticleKiller = new ParticleKiller();
        private ParticleKiller _waterShakeOffParticleKiller = new ParticleKiller();

        public Veltatia Veltatia { get; private set; }

        public VeltatiaActor(Veltatia veltatia)
            : base(veltatia, veltatia.Character.ToString())
        {
            Veltatia = veltatia;
            // Every subscription made here is removed in Dispose, so a new one needs a matching
            // removal there.
            Veltatia.SurfaceStatusChanged += Veltatia_SurfaceStatusChanged;
            Veltatia.MoveAttemptFailed += Veltatia_MoveAttemptFailed;
            EventAggregator.Subscribe<World.Elements.Events.ObjectiveFailedEventArgs>(ObjectiveFailed);
            EventAggregator.Subscribe<GlobalEventArgs>(OnGlobalEvent);
            EventAggregator.Subscribe<PlayerDestroyedEventArgs>(OnVeltatiaDestroyed);
            EventAggregator.Subscribe<CharacterSwitchedEventArgs>(OnCharacterSwitched);
        }

        /// <summary>
        /// Reacts to another player's death. The event is ignored when it is this Veltatia's own
        /// death or when the player is null. A surviving, landed Veltatia looks horrified in its
        /// facing direction.
        /// </summary>
        private void OnVeltatiaDestroyed(PlayerDestroyedEventArgs e)
        {
            if (e.Player == Veltatia || e.Player == null)
            {
                return;
            }

            if (!Veltatia.IsDestroyed && Veltatia.SurfaceStatus == SurfaceStatus.Landed)
            {
                Cue(new Cue(GameEvent.Horrified, Veltatia.Facing), true);
            }
        }

        /// <summary>
        /// Clears chewing, impatience, swimming and dripping state so that a reinitialised actor
        /// starts with nothing pending.
        /// </summary>
        public override void OnInitialized()
        {
            base.OnInitialized();
            ResetIdleTime();
            _isChewing = false;
            _isImpatient = false;
            _moveFinishedWhileSwimming = false;
            IsBouncy = false;

            _idleTime = TimeSpan.Zero;

            _drippingTimeRemaining = TimeSpan.Zero;
            _drippingTimeNextInterval = TimeSpan.Zero;
            _timeTilEmerge = TimeSpan.Zero;
        }

        /// <summary>
        /// Activation always starts from Idle in the current facing, replacing whatever was cued
        /// before.
        /// </summary>
        public override void OnActivated()
        {
            base.OnActivated();
            VisualManager.CueAnimation(new Cue(GameEvent.Idle, Veltatia.Facing), true);
        }

        /// <summary>
        /// Spits out every Food objective of the level as a static particle, staggered 250 ms apart
        /// starting at 250 ms, and returns the total duration. The return is 250n + 750 ms for n
        /// foods. Example: three foods start at 250, 500 and 750 ms, pukeStart ends at 1000 ms, and
        /// 1500 ms is returned.
        /// </summary>
        public TimeSpan Puke()
        {
            _isChewing = false;

            TimeSpan pukeInterval = new TimeSpan(0, 0, 0, 0, 250);
            TimeSpan pukeStart = pukeInterval;

            var foodEaten = Veltatia.Level.Objectives.OfType<Food>().ToList();

            for (int i = 0; i < foodEaten.Count; i++)
            {
                var paintableObject = foodEaten[i].VisualData as PaintableObject;

                // The food's own visual definition is reused, so the particle looks like the item
                // that was eaten.
                VisualDefinition definition = VisualDefinitionRequestedEventArgs.Raise(paintableObject.Name);

                ParticleDefinition pukeParticleDefinition = new ParticleDefinition(ParticleKind.Static, definition);
                pukeParticleDefinition.Name = paintableObject.Name;
                pukeParticleDefinition.Cue = new Cue(GameEvent.BeingPuked);
                // One sort step below the actor, so the food draws behind Veltatia.
                pukeParticleDefinition.SortModifier = SortModifier - 1;
                // Built from the X step of the facing direction and a Z of 2, scaled to tile size,
                // so each food flies forward and up.
                pukeParticleDefinition.Momentum = new RandomTileSizeScaledVector3XZOnly(new Vector3(World.DirectionXNAInterop.PointFromDirection(Veltatia.Facing).X, 0f, 2));
                pukeParticleDefinition.ParticleCount = new RandomInt(1);
                pukeParticleDefinition.AttachmentLocation = Direction.None;
                // A MaxValue lifetime keeps each food particle from expiring on its own.
                pukeParticleDefinition.LifeTime = new RandomTimeSpan(TimeSpan.MaxValue);
                pukeParticleDefinition.BeginDelay = new RandomTimeSpan(pukeStart);

                pukeStart += pukeInterval;

                VisualManager.CueParticle(pukeParticleDefinition, new Cue(), this, null);
            }

            Cue(new Cue(GameEvent.PukeStarted, Veltatia.Facing), this, Element.MapLocation, true);

            // Adds 500 ms after the point one interval past the last food's start.
            return pukeStart + new TimeSpan(0, 0, 0, 0, 500);
        }

        public void FinishPuke()
        {
            Cue(new Cue(GameEvent.PukeFinished, Veltatia.Facing), this, Element.MapLocation, true);
        }

        /// <summary>
        /// Floor is set before base.Update so the bob applies in the same frame. The timer work
        /// after base.Update runs only for a Veltatia that is not destroyed.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // veltatia is always ON TOP of the water
            if (Veltatia.SurfaceStatus == SurfaceStatus.Submerged &&
               _timeTilEmerge == TimeSpan.Zero && !Veltatia.IsDestroyed)
            {
                // Swings Floor between 0 and -2×FloatingActorOffset at sin(5t), so one bob lasts
                // 2π/5, about 1.26 s. With an offset of 4, Floor moves between -8 and 0.
                Floor = (int)(Math.Sin((gameTime.TotalGameTime.TotalSeconds - _submergeStartTime) * 5) * RenderUtilities.FloatingActorOffset -
                    RenderUtilities.FloatingActorOffset);
            }

            base.Update(gameTime);
            
            if (Veltatia.IsDestroyed)
            {
                return;
            }

            // Both drip timers run down together. Each time the interval drops below zero, a
            // Dripped cue plays and the interval restarts from DrippingInterval.
            if (_drippingTimeRemaining > TimeSpan.Zero)
            {
                _drippingTimeNextInterval -= gameTime.ElapsedGameTime;
                _drippingTimeRemaining -= gameTime.ElapsedGameTime;

                if (_drippingTimeNextInterval < TimeSpan.Zero)
                {
                    _drippingTimeNextInterval = GlobalTimeSpans.DrippingInterval;
                    Cue(new Cue(GameEvent.Dripped), this, Element.MapLocation, true);
                }

                if (_drippingTimeNextInterval < TimeSpan.Zero)
                {
                    _drippingTimeNextInterval = TimeSpan.Zero;
                    _drippingTimeRemaining = TimeSpan.Zero;
                }
            }

            // Swim and idle timing advance only while the Veltatia is standing still.
            if (!Veltatia.IsMoving)
            {
                if (Veltatia.SurfaceStatus == SurfaceStatus.Submerged)
                {
                    // When the emerge countdown runs out, Z snaps to the surface, the bob phase
                    // origin is recorded, and SwimmingEmerged is cued with the waterline killer
                    // attached.
                    if (_timeTilEmerge > TimeSpan.Zero)
                    {
                        _timeTilEmerge -= gameTime.ElapsedGameTime;

                        if (_timeTilEmerge <= TimeSpan.Zero)
                        {
                            _timeTilEmerge = TimeSpan.Zero;

                            _submergeStartTime = RenderUtilities.GameTime.ElapsedGameTime.TotalSeconds;

                            Position = new Vector3(Position.X, Position.Y, 0);

                            Cue(new Cue(GameEvent.SwimmingEmerged, Veltatia.Facing), this, Element.MapLocation, true, _waterlineParticleKiller);
                        }
                    }
                    else if (_moveFinishedWhileSwimming && Veltatia.IsIdle)
                    {
                        Cue(new Cue(GameEvent.SwimmingEnded, Veltatia.Facing), this, Element.MapLocation, true);
                        _moveFinishedWhileSwimming = false;
                    }
                }
                else
                {
                    // On land, idle time accumulates. _isImpatient stays set until ResetIdleTime
                    // clears it.
                    _idleTime += gameTime.ElapsedGameTime;

                    if (_idleTime > GlobalTimeSpans.ImpatientTime && !_isImpatient)
                    {
                        _isImpatient = true;
                    }
                }
            }
        }

        /// <summary>
        /// A surfaced swimmer is drawn half a tile higher on screen. While it waits to emerge it
        /// keeps the base position.
        /// </summary>
        protected override void FindPosition()
        {
            base.FindPosition();

            if (Veltatia.SurfaceStatus == SurfaceStatus.Submerged &&
                 _timeTilEmerge == TimeSpan.Zero && !Veltatia.IsDestroyed)
            {
                Position += new Vector3(0, -RenderUtilities.TileHalfSize, 0);
            }
        }

        protected override void OnExpired()
        {
            base.OnExpired();
        }


        /// <summary>
        /// Idle time and impatience are always cleared together: on each move start, on each
        /// scripted command, and after the Impatient animation is cued.
        /// </summary>
        private void ResetIdleTime()
        {
            _idleTime = TimeSpan.Zero;
            _isImpatient = false;
        }


        /// <summary>
        /// Chooses the next animation when one ends, but only for a living Veltatia out of water.
        /// The order of checks is chewing first, then impatience, then (unless the Veltatia is
        /// being pushed) Idle or a water shake. Nothing is cued after PukeStarted, so the puke pose
        /// is not replaced here.
        /// </summary>
        protected override void OnAnimationEnded(AnimationEndedEventArgs e)
        {
            if (Veltatia.SurfaceStatus != SurfaceStatus.Submerged && !Veltatia.IsDestroyed)
            {
                //immediately switch off chewing animation when the chew stops
                if (_isChewing)
                {
                    if (e.Cue.Category == GameEvent.EatingEnded)
                    {
                        VisualManager.CueAnimation(new Cue(GameEvent.Idle, Veltatia.Facing), true);
                        _isChewing = false;
                    }
                    else
                    {
                        // While chewing, any other animation that ends turns into EatingEnded.
                        // When EatingEnded itself ends, Idle returns and the chewing flag is
                        // cleared.
                        VisualManager.CueAnimation(new Cue(GameEvent.EatingEnded, Veltatia.Facing), true);
                    }
                }
                else if (_isImpatient)
                {
                    VisualManager.CueAnimation(new Cue(GameEvent.Impatient, Veltatia.Facing), true);
                    ResetIdleTime();
                }
                else if (!Veltatia.IsBeingPushed)
                {
                    if (e.Cue.Category != GameEvent.PukeStarted)
                    {
                        // While still dripping, a random draw may play a shake instead of Idle.
                        // The shake also ends the dripping.
                        if (_drippingTimeRemaining > TimeSpan.Zero                            
                            && RandomUtilities.GetRandom(0, 1) == 0)
                        {
                            ShakeWater();
                        }
                        else
                        {
                            VisualManager.CueAnimation(new Cue(GameEvent.Idle, Veltatia.Facing), true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlocks the shake-off killer for this shake. OnAnimationChanged kills and relocks it as
        /// soon as another animation replaces ShakeWaterOff. Both drip timers are zeroed
        /// afterwards.
        /// </summary>
        private void ShakeWater()
        {
            _waterShakeOffParticleKiller.IsLocked = false;
            Cue(new Cue(GameEvent.ShakeWaterOff), this, Element.MapLocation, true, _waterShakeOffParticleKiller);
            VisualManager.CueAnimation(new Cue(GameEvent.ShakeWaterOff, Veltatia.Facing), true);

            _drippingTimeRemaining = TimeSpan.Zero;
            _drippingTimeNextInterval = TimeSpan.Zero;
        }

        protected override void OnAnimationChanged()
        {
            base.OnAnimationChanged();
            if (VisualManager.CurrentAnimation.Definition.Cue.Category != GameEvent.ShakeWaterOff)
            {
                _waterShakeOffParticleKiller.Kill();
                _waterShakeOffParticleKiller.IsLocked = true;
            }
        }

        /// <summary>
        /// Transient state is cleared and the swim and undo cues are played before base.OnUndoing
        /// restores the element. The surface status checked afterwards is therefore the restored
        /// one.
        /// </summary>
        protected override void OnUndoing()
        {
            _drippingTimeRemaining = TimeSpan.Zero;
            _drippingTimeNextInterval = TimeSpan.Zero;
            _timeTilEmerge = TimeSpan.Zero;
            _isChewing = false;
            _waterlineParticleKiller.Kill();
            Cue(new Cue(GameEvent.SwimmingEnded), true);
            Cue(new Cue(GameEvent.UndoMoved), true);

            base.OnUndoing();
            if (Veltatia.SurfaceStatus == SurfaceStatus.Submerged)
            {
                var pixelLocation = RenderUtilities.GetPixelLocationFromTileLocation(Veltatia.MapLocation);
                // The surfaced position is the tile's pixel location plus half a tile on X and one
                // pixel up on Y, with Z at 0. The destination rectangle is then recomputed before
                // the Veltatia re-emerges.
                Position = new Vector3(pixelLocation.X + (RenderUtilities.TileHalfSize), pixelLocation.Y - 1, 0);
                FindDestinationRectangle();
                Cue(new Cue(GameEvent.SwimmingEmerged, Veltatia.Facing), this, Veltatia.MapLocation, true, _waterlineParticleKiller);
            }
            else
            {
                // A grounded Veltatia is lifted a quarter tile and falls back, giving a small drop.
                Position = new Vector3(Position.X, Position.Y, RenderUtilities.TileQuarterSize);
                Cue(new Cue(GameEvent.Idle, Veltatia.Facing), true);
            }
        }

        /// <summary>
        /// A failed move on land drops back to Idle. In water the current swim animation is left
        /// alone.
        /// </summary>
        private void Veltatia_MoveAttemptFailed(object sender, EventArgs e)
        {
            if (Veltatia.SurfaceStatus != SurfaceStatus.Submerged)
            {
                VisualManager.CueAnimation(new Cue(GameEvent.Idle, Veltatia.Facing), false);
            }
        }

        /// <summary>
        /// Entering water stops dripping and chewing. Leaving water repositions the actor, cues
        /// WaterExited, and returns Floor to ground level. It also starts a full dripping period
        /// and removes the waterline particles.
        /// </summary>
        private void Veltatia_SurfaceStatusChanged(object sender, EventArgs e)
        {
            if (Veltatia.SurfaceStatus == SurfaceStatus.Submerged)
            {
                _drippingTimeRemaining = TimeSpan.Zero;
                _drippingTimeNextInterval = TimeSpan.Zero;
                _isChewing = false;
            }
            else
            {
                FindPosition();

                Cue(new Cue(GameEvent.WaterExited, Element.Facing), this, Element.MapLocation, true);
                Floor = 0;

                _drippingTimeRemaining = GlobalTimeSpans.DrippingTime;
                _drippingTimeNextInterval = GlobalTimeSpans.DrippingInterval;

                _waterlineParticleKiller.Kill();
            }
        }

        private void OnCharacterSwitched(CharacterSwitchedEventArgs e)
        {
            if(!IsActive)
            {
                return;
            }
            
            // Only a grounded, non-hopping Veltatia does the switch hop, at half a normal hop.
            if (e.Character == Veltatia.Character && Position.Z == 0)
            {
                Momentum = RenderUtilities.HopMomentum / 2;
                Cue(new Cue(GameEvent.Selected), true);
            }
        }

        /// <summary>
        /// A SoakPlayer global event starts the same dripping period as leaving water does.
        /// </summary>
        private void OnGlobalEvent(GlobalEventArgs e)
        {
            if (e.Cue.Category == GameEvent.SoakPlayer)
            {
                _drippingTimeRemaining = GlobalTimeSpans.DrippingTime;
                _drippingTimeNextInterval = GlobalTimeSpans.DrippingInterval;
            }
        }

        /// <summary>
        /// Every move resets idle time and hides the objective reminder. A move between two liquid
        /// tiles is a swim stroke. Any other move may be a water-entry hop, an eating hop, a push
        /// or a plain hop.
        /// </summary>
        protected override void OnElementMovingStarted(ElementMovingStartedEventArgs e)
        {
            ResetIdleTime();
            Render.Scenes.Events.ShowObjectiveReminderChangedEventArgs.Raise(false);
         
            if (e.MovingFromTile.TileProperties.IsLiquid && e.MovingToTile.TileProperties.IsLiquid)
            {
                base.VisualManager.CueParticle(GameEvent.SwimmingStarted, this);
                // A running SwimmingStarted animation is replaced only when the facing has
                // changed. The new one is jumped to its end so the stroke does not replay.
                if (base.VisualManager.CurrentAnimation.Definition.Cue.Category == GameEvent.SwimmingStarted)
                {
                    if (base.VisualManager.CurrentAnimation.Definition.Cue.Direction != Veltatia.Facing)
                    {
                        VisualManager.CueAnimation(new Cue(GameEvent.SwimmingStarted, Veltatia.Facing), true);
                        base.VisualManager.CurrentAnimation.GoToEnd();
                    }
                }
                else
                {
                    VisualManager.CueAnimation(new Cue(GameEvent.SwimmingStarted, Veltatia.Facing), true);
                }
            }
            else
            {
                if (e.MovingToTile.TileProperties.IsLiquid)
                {
                    // Stepping from land into liquid gets a full hop arc.
                    Momentum = RenderUtilities.HopMomentum;
                    if (e.MovingToTile.FlowType == FlowType.Lava)
                    {
                        // A Lava flow removes the floor, so the Veltatia falls through.
                        Floor = int.MinValue;
                    }
                }

                if (e.MovingToTile.TileProperties.IsEdible)
                {
                    // Stepping onto an edible tile hops and starts eating. Chewing then lasts
                    // until EatingEnded finishes.
                    Hop(Veltatia.Facing);

                    Cue(new Cue(GameEvent.EatingStarted, e.DirectionMoving), this, e.MovingToTile.MapLocation, true);

                    _isChewing = true;
                }
                else if (Veltatia.IsBeingPushed)
                {
                    // Being pushed stops chewing. The push is cued on the destination tile, and a
                    // wind effect is cued on the tile being left.
                    _isChewing = false;
                    Cue(new Cue(GameEvent.Pushing, e.DirectionMoving), this, e.MovingToTile.MapLocation, true);
                    Cue(new Cue(GameEvent.Wind, Element.Facing), new Cue(GameEvent.Wind, e.DirectionMoving), new Cue(GameEvent.Wind, e.DirectionMoving), this, e.MovingFromTile.MapLocation, true);
                }
                else
                {
                    Hop(Veltatia.Facing);

                    // A plain hop while chewing carries the food along.
                    if (_isChewing)
                    {
                        Cue(new Cue(GameEvent.HoppingWithFood, e.DirectionMoving), this, e.MovingToTile.MapLocation, true);

                    }
                }
            }
        }

        /// <summary>
        /// Moving from land into water cues WaterEntered. In water, a move between liquid tiles
        /// marks the swim as finished, while a fresh entry starts the emerge delay. On land, a
        /// finished push ends in EatingEnded if chewing, otherwise Idle.
        /// </summary>
        protected override void OnElementMovingFinished(ElementMovingFinishedEventArgs e)
        {
            if (e.MovedToTile.TileProperties.IsLiquid && !e.MovedFromTile.TileProperties.IsLiquid)
            {
                Cue(new Cue(GameEvent.WaterEntered, Element.Facing), this, Element.MapLocation, true);
            }

            if (Veltatia.SurfaceStatus == SurfaceStatus.Submerged)
            {
                if (e.MovedFromTile.TileProperties.IsLiquid)
                {
                    _moveFinishedWhileSwimming = true;
                }
                else
                {
                    var animationInstance = base.VisualManager.GetAnimation(new Cue(GameEvent.SwimmingEmerged, Veltatia.Facing));
                    if (animationInstance != null)
                    {
                        // The wait is the water penalty minus the SwimmingEmerged length, so the
                        // emerge animation finishes when the penalty does. Example: a 1.5 s
                        // penalty and a 0.5 s animation leave a 1 s wait.
                        _timeTilEmerge = Veltatia.WaterPenaltyTime - animationInstance.Definition.AnimationLength;
                    }
                    else
                    {
                        _timeTilEmerge = World.Elements.Player.Veltatia.WaterPenaltyTime;
                    }
                }
            }
            else if (Veltatia.IsBeingPushed)
            {
                Cue(new Cue(GameEvent.Pushed, e.DirectionMovedFrom), this, e.MovedToTile.MapLocation, true);

                if (!Element.IsDestroyed)
                {
                    if (_isChewing)
                    {
                        VisualManager.CueAnimation(new Cue(GameEvent.EatingEnded, Element.Facing), true);
                    }
                    else
                    {
                        VisualManager.CueAnimation(new Cue(GameEvent.Idle, Element.Facing), true);
                    }
                }
            }
        }

        protected override void OnElementDestroyed(DestroyedEventArgs e)
        {
            // Chewing stops on any kind of destruction.
            _isChewing = false;

            if (e.Reason == DestroyReason.Liquid)
            {
                // Gravity and Burned skip the base handling and play their own effects. Every
                // other reason runs the base first.
                base.OnElementDestroyed(e);

                Cue(new Cue(GameEvent.Sunken), this, Element.MapLocation, true);
            }
            else if (e.Reason == DestroyReason.Gravity)
            {
                // A hop in place comes before the Fall cue.
                Hop(Direction.None);
                Cue(new Cue(GameEvent.Fall, Veltatia.Facing), this, Element.MapLocation, true);
            }
            else if (e.Reason == DestroyReason.Burned)
            {
                // Floor goes back to ground level so the burn effect plays on the surface.
                Floor = 0;
                Cue(new Cue(GameEvent.Burned, Veltatia.Facing), this, Element.MapLocation, true);
            }
            else if (e.Reason == DestroyReason.Electrocuted)
            {
                base.OnElementDestroyed(e);

                Cue(new Cue(GameEvent.Electrocuted, Element.Facing), this, Element.MapLocation, true);
            }
            else if (e.Reason == DestroyReason.SnapTrapped)
            {
                base.OnElementDestroyed(e);

                Cue(new Cue(GameEvent.SnapTrapped, Element.Facing), this, Element.MapLocation, true);
            }
            else
            {
                base.OnElementDestroyed(e);
            }
        }

        /// <summary>
        /// Scripted commands count as activity. A Shake command also plays the water shake before
        /// the base handling runs.
        /// </summary>
        internal override void OnElementScriptedCommandOccurred(ScriptedCommand command)
        {
            ResetIdleTime();
            if(command.CommandKind == CommandKind.Shake)
            {
                ShakeWater();
            }
            base.OnElementScriptedCommandOccurred(command);
        }

        /// <summary>
        /// An objective failure makes a living, landed Veltatia look horrified, unless the level is
        /// already completed.
        /// </summary>
        private void ObjectiveFailed(World.Elements.Events.ObjectiveFailedEventArgs e)
        {
            if (!Veltatia.IsDestroyed && !Veltatia.Level.IsLevelCompleted 
                && Veltatia.SurfaceStatus == SurfaceStatus.Landed)
            {
                Cue(new Cue(GameEvent.Horrified), true);
            }
        }
        
        /// <summary>
        /// Mirrors the constructor's subscriptions. Veltatia is nulled afterwards so a repeat Dispose
        /// skips the unsubscribe.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Veltatia != null)
                {
                    Veltatia.SurfaceStatusChanged -= Veltatia_SurfaceStatusChanged;
                    Veltatia.MoveAttemptFailed -= Veltatia_MoveAttemptFailed;
                    EventAggregator.Unsubscribe<World.Elements.Events.ObjectiveFailedEventArgs>(ObjectiveFailed);
                    EventAggregator.Unsubscribe<GlobalEventArgs>(OnGlobalEvent);
                    EventAggregator.Unsubscribe<PlayerDestroyedEventArgs>(OnVeltatiaDestroyed);
                    EventAggregator.Unsubscribe<CharacterSwitchedEventArgs>(OnCharacterSwitched);
                   
                    Veltatia = null;
                }

                // The waterline killer is nulled after disposal, so a repeated call skips it.
                if (_waterlineParticleKiller != null)
                {
                    _waterlineParticleKiller.Dispose();
                    _waterlineParticleKiller = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
