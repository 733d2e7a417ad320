/*
 * A sprite particle that waits out a start delay, lives for a set time and moves each frame by
 * optional position and force function sets before the base class applies momentum, gravity and
 * friction. Callers set it up through its Set methods and reset it in OnRecycled so the instance
 * can be reused. Ground contact and bounces look up the map tile under the particle and cue game
 * events on it. Cues on the particle itself or on an optional target are turned into actions
 * through GameEventToGameActionMap. Animation-end and undo-finished notifications can end or
 * change its life.
 */
using System;
using GalraLin;
using GalraLin.Events;
using Microsoft.Xna.Framework;
using VisualCore.Animation;
using VisualCore.Events;
using VisualCore.Functions;
using World.Undo;

namespace VisualCore.Particles
{
    public class PaintableParticle : PaintableObject
    {
        /// <summary>
        /// Set once in the constructor and returned by the VisualLayer override.
        /// </summary>
        private VisualLayer _visualLayer;
        /// <summary>
        /// Static, so it holds a per-frame position snapshot shared by every particle rather than
        /// per-instance state; Update overwrites it before each use.
        /// </summary>
        private static Vector3 _oldPosition;
        private Vector3 _positionOffset = Vector3.Zero;
        private Vector3 _relativePoint = Vector3.Zero;
        /// <summary>
        /// Defaults to a function returning zero, so FindPosition adds no offset until
        /// SetRelativePointDelegate installs a real one.
        /// </summary>
        private GetRelativePoint _getRelativePoint = NoRelativePoint;

        public delegate Vector3 GetRelativePoint();

        private static Vector3 NoRelativePoint()
        {
            return Vector3.Zero;
        }
        
        public TimeSpan BeginDelay { get; private set; }
        public TimeSpan LifeTimeRemaining { get; private set; }
        public TimeSpan TotalLifeTime { get; private set; }
        public ParticleLifeTimeEndedAction ParticleLifeTimeEndedAction { get; private set; }
        public int BouncesRemaining { get; private set; }
        public bool IsBuoyant { get; protected set; }
        public bool CanSpawnParticles { get; protected set; }
        public bool AngleTowardsMomentum { get; private set; }
        public float RotationMomentum { get; private set; }
        public bool ExpireOnAnimationComplete { get; private set; }
        /// <summary>
        /// Evaluated on every read by calling WidthDelegate with this particle, so size can change
        /// over the particle's life.
        /// </summary>
        public override int Width => WidthDelegate.Invoke(this);
        public override int Height => HeightDelegate.Invoke(this);
        public ParticleSizeDelegate WidthDelegate { get; set; } = ParticleSizeFunctionUtilities.Width;
        public ParticleSizeDelegate HeightDelegate { get; set; } = ParticleSizeFunctionUtilities.Height;

        private Vector3FunctionSet _force = ZeroFunctionSet.Instance;
        private Vector3FunctionSet Force { set => _force = value; }
        public Vector3FunctionSet PositionFunctionSet { get; private set; } = ZeroFunctionSet.Instance;
        public PaintableBase Target { get; private set; }
        public Events.GameEventToGameActionMap GameEventToGameActionMap { get; private set; }
        public ParticleDefinition Definition { get; private set; }
        public ParticleUndoBehavior ParticleUndoBehavior { get; set; }
        public override VisualLayer VisualLayer => _visualLayer;

        /// <summary>
        /// Starts with no floor and no bouncing, and is centred on its position. It subscribes to
        /// its own cues, to animation ends and to undo completion; Dispose removes the first two.
        /// </summary>
        public PaintableParticle(string name, VisualLayer visualLayer) : base(name)
        {
            Floor = int.MinValue;
            IsBouncy = false;
            HorizontalJustification = HorizontalJustification.Center;
            VerticalJustification = VerticalJustification.Center;
            _visualLayer = visualLayer;
            Cued += PaintableParticle_Cued;
            VisualManager.AnimationEnded += VisualManager_AnimationEnded;
            EventAggregator.Subscribe<UndoFinishedEventArgs>(UndoFinished);
        }
        
        public override void Update(GameTime gameTime)
        {
            if (IsExpired)
            {
                return;
            }

            // A delay of exactly zero still goes through this branch: subtracting the frame time
            // makes it negative, so the particle becomes active on its first update. Once negative
            // it stays in the else branch.
            if (BeginDelay >= TimeSpan.Zero)
            {
                BeginDelay -= gameTime.ElapsedGameTime;
                if (BeginDelay < TimeSpan.Zero)
                {
                    IsActive = true;
                }
                else
                {
                    return;
                }
            }
            else
            {
                IsActive = true;
            }

            if (!IsActive)
            {
                return;
            }
            
            // When SetTimes chose expire-on-animation-complete, this starts from
            // TimeSpan.MaxValue, so subtracting frame times effectively never reaches zero.
            LifeTimeRemaining -= gameTime.ElapsedGameTime;

            // With the Drop action the particle keeps living past zero lifetime and only has
            // gravity reapplied from the definition; LifeTimeRemaining keeps going negative every
            // frame.
            if (LifeTimeRemaining <= TimeSpan.Zero)
            {
                if (ParticleLifeTimeEndedAction == ParticleLifeTimeEndedAction.Expire)
                {
                    OnExpired();
                }
                else
                {
                    SetGravity(Definition.GetGravity());
                }
            }
            
            // The position is captured before the position function, the force and base.Update
            // move the particle, so the rotation below can use this frame's total displacement.
            _oldPosition = Position;
            
            // The identity check skips the position function set entirely when none was assigned.
            if (ReferenceEquals(PositionFunctionSet, ZeroFunctionSet.Instance) == false)
            {
                Position = PositionFunctionSet.Apply(Position, gameTime);
            }
            // The force function set works on the momentum that base.Update then moves by.
            Momentum = _force.Apply(Momentum, gameTime);

            base.Update(gameTime);
            if (AngleTowardsMomentum)
            {
                // The snapshot is reused to hold the displacement. The angle is taken in the X–Z
                // plane and negated: a displacement of (1, 0, 1) gives -atan2(1, 1) = -π/4.
                _oldPosition = Position - _oldPosition;
                WarpingOptions.Rotation = (float)-Math.Atan2(_oldPosition.Z, _oldPosition.X);
            }
            else if (RotationMomentum != 0)
            {
                // Scaled by elapsed seconds, so a momentum of 2 over a 0.5 s frame adds 1 to the
                // rotation.
                WarpingOptions.Rotation += RotationMomentum * (float) gameTime.ElapsedGameTime.TotalSeconds;
            }
        }

        protected override void OnGroundTouched()
        {
            // The tile is requested for the point one unit below the particle on Y, so the tile
            // under the particle is the one checked.
            TileRequstedEventArgs eventArgs = TileRequstedEventArgs.Raise(RenderUtilities
                .GetTileLocationFromPixelLocation(new Vector3(Position.X, Position.Y - 1f, Position.Z)));

            if (eventArgs.RequestedTile != null)
            {
                if (eventArgs.RequestedTile.TileProperties.IsLiquid)
                {
                    if (CanSpawnParticles)
                    {
                        Cue(new Cue(GameEvent.LiquidTouched), this, eventArgs.MapLocation, true);
                    }
                    
                    // A non-buoyant particle expires on touching liquid whether or not it spawned
                    // a cue; a buoyant one keeps going.
                    if (IsBuoyant == false)
                    {
                        Expire();
                    }
                }
                else
                {
                    // Only particles that can spawn particles pass themselves and the tile
                    // location with the cue; otherwise, or when no tile is found, a plain
                    // GroundTouched cue is raised.
                    if (CanSpawnParticles)
                    {
                        Cue(new Cue(GameEvent.GroundTouched), this, eventArgs.MapLocation, true);
                    }
                    else
                    {
                        Cue(new Cue(GameEvent.GroundTouched), true);
                    }
                }
            }
            else
            {
                Cue(new Cue(GameEvent.GroundTouched), true);
            }
        }

        /// <summary>
        /// Each bounce may cue Bounced with the tile location, then uses up one bounce. With one
        /// bounce left, the count becomes 0, and SetBounceCount turns bouncing off and removes the
        /// floor before the base bounce runs.
        /// </summary>
        protected override void OnBounced()
        {
            if (CanSpawnParticles)
            {
                TileRequstedEventArgs eventArgs =
                TileRequstedEventArgs.Raise(RenderUtilities.GetTileLocationFromPixelLocation(Position));

                if (eventArgs.RequestedTile != null)
                {
                    Cue(new Cue(GameEvent.Bounced), this, eventArgs.MapLocation, true);
                }
            }
            SetBounceCount(BouncesRemaining - 1);

            base.OnBounced();
        }

        public void SetDefinition(ParticleDefinition particleDefinition)
        {
            Definition = particleDefinition;
        }

        public override void ResetTint()
        {
            Tint = Definition.ColorOverride;
        }

        public void SetName(string name)
        {
            Name = name;
        }
        
        public void SetColorOverride(Color color)
        {
            Tint = color;
        }

        /// <summary>
        /// TotalLifeTime always keeps the given lifetime, even when the remaining time is made
        /// effectively endless because the animation's end decides expiry.
        /// </summary>
        public void SetTimes(bool expireOnAnimationComplete, TimeSpan lifeTime, TimeSpan beginDelay)
        {
            TotalLifeTime = lifeTime;
            BeginDelay = beginDelay;
            ExpireOnAnimationComplete = expireOnAnimationComplete;
            if (ExpireOnAnimationComplete)
            {
                LifeTimeRemaining = TimeSpan.MaxValue;
            }
            else
            {
                LifeTimeRemaining = lifeTime;
            }
        }

        public void SetParticleLifeTimeEndedAction(ParticleLifeTimeEndedAction action)
        {
            ParticleLifeTimeEndedAction = action;
        }

        /// <summary>
        /// A count of zero or less means no floor (int.MinValue) and no bouncing; any positive
        /// count puts the floor at 0 and enables bouncing.
        /// </summary>
        public void SetBounceCount(int count)
        {
            BouncesRemaining = count;
            if (count <= 0)
            {
                Floor = int.MinValue;
                IsBouncy = false;
            }
            else
            {
                Floor = 0;
                IsBouncy = true;
            }
        }

        public void SetBuoyancy(bool isBuoyant)
        {
            IsBuoyant = isBuoyant;
        }

        public void SetCanSpawnParticles(bool canSpawnParticles)
        {
            CanSpawnParticles = canSpawnParticles;
        }

        /// <summary>
        /// Only the change in the relative point since the last call is added, so the particle
        /// follows a moving anchor. If the point moves from (10, 0, 0) to (12, 0, 0), Position
        /// shifts by 2 on X.
        /// </summary>
        protected override void FindPosition()
        {
            base.FindPosition();
            Vector3 oldRelativePoint = _relativePoint;
            _relativePoint = _getRelativePoint.Invoke(); 

            Position += _relativePoint - oldRelativePoint;
        }

        /// <summary>
        /// With rounding, Y is truncated to an int and moved to a multiple of TileSize. A remainder
        /// of at least TileHalfSize rounds up to the next multiple and a smaller one rounds down; X
        /// and Z are kept.
        /// </summary>
        public void SetPosition(Vector3 position, bool roundToNearestTile)
        {
            if (roundToNearestTile)
            {
                int y = (int) position.Y;
                int remainder = y % RenderUtilities.TileSize;
                if (remainder != 0)
                {
                    if (remainder >= RenderUtilities.TileHalfSize)
                    {
                        y += RenderUtilities.TileSize - remainder;
                    }
                    else
                    {
                        y -= remainder;
                    }
                }
                
                position = new Vector3(position.X, y, position.Z);
            }
            Position = position;
        }

        public void SetTarget(PaintableBase target)
        {
            // The previous target's handlers are removed first, so switching targets never leaves
            // this particle subscribed to two targets. Passing null just clears the target.
            ReleaseTarget();
            if (target == null)
            {
                return;
            }

            Target = target;
            Target.Cued += Target_Cued;
            // Only PaintableObject targets expose Expired; for other targets the link lasts until
            // the particle replaces, releases or recycles it.
            if (target is PaintableObject paintableObject)
            {
                paintableObject.Expired += Target_Expired;
            }
        }

        private void Target_Expired(object sender, EventArgs e)
        {
            ReleaseTarget();
        }

        public void SetGameEventToGameActionMap(Events.GameEventToGameActionMap map)
        {
            GameEventToGameActionMap = map;
        }

        /// <summary>
        /// Only particles set to Expire on undo react. They get normal gravity, lose their position
        /// function and floor, and fall. A Drop particle is switched to Expire with an effectively
        /// endless lifetime, so Update stops reapplying the definition's gravity each frame.
        /// </summary>
        private void UndoFinished(UndoFinishedEventArgs e)
        {
            if (ParticleUndoBehavior == ParticleUndoBehavior.Expire)
            {
                Gravity = RenderUtilities.Gravity;
                PositionFunctionSet = ZeroFunctionSet.Instance;
                if (ParticleLifeTimeEndedAction == ParticleLifeTimeEndedAction.Drop)
                {
                    ParticleLifeTimeEndedAction = ParticleLifeTimeEndedAction.Expire;
                    LifeTimeRemaining = TimeSpan.MaxValue;
                }
                Floor = int.MinValue;
            }
        }

        /// <summary>
        /// Events cued on the particle itself are looked up as Self in the definition's
        /// event-to-action map.
        /// </summary>
        private void PaintableParticle_Cued(object sender, Cue e)
        {
            ActionCommand(GameEventToGameActionMap.GetActionFromEvent(
                new SourcedGameEvent(e.Category, GameEventSource.Self)));
        }

        /// <summary>
        /// Target cues are mirrored onto this particle's visuals and looked up as Target events.
        /// </summary>
        private void Target_Cued(object sender, Cue e)
        {
            // The target's cue is first replayed on this particle's own visuals. The event is then
            // mapped with the Target source, so the map can tell it apart from the particle's own
            // cues.
            Cue(e, false);
            ActionCommand(GameEventToGameActionMap.GetActionFromEvent(
                new SourcedGameEvent(e.Category, GameEventSource.Target)));
        }

        public void SetHeight(float height)
        {
            Position = new Vector3(Position.X, Position.Y, height);
        }
        
        public void SetAngleTowardsMomentum(bool angleTowardsMomentum)
        {
            AngleTowardsMomentum = angleTowardsMomentum;
        }

        public void SetRotation(float rotation)
        {
            WarpingOptions.Rotation = rotation;
        }
        
        public void SetRotationMomentum(float momentum)
        {
            RotationMomentum = momentum;
        }

        public void SetMomentum(Vector3 momentum)
        {
            Momentum = momentum;
        }

        public void SetGravity(Vector3 gravity)
        {
            Gravity = gravity;
        }

        public void SetFriction(float friction)
        {
            Friction = friction;
        }

        public void SetSortModifier(int sortModifier)
        {
            SortModifier = sortModifier;
        }
        
        /// <summary>
        /// The point is sampled at once, so the first FindPosition applies only movement since this
        /// call rather than the whole offset as a jump.
        /// </summary>
        public void SetRelativePointDelegate(GetRelativePoint getRelativePoint)
        {
            _getRelativePoint = getRelativePoint;
            _relativePoint = _getRelativePoint.Invoke();
        }

        public void SetForce(Vector3FunctionSet functionSet)
        {
            Force = functionSet;
        }

        public void SetPositionFunctionSet(Vector3FunctionSet functionSet)
        {
            PositionFunctionSet = functionSet;
        }

        public override void OnInitialized()
        {
            base.OnInitialized();
            WarpingOptions.Stretch = Stretch.Fill;
        }

        /// <summary>
        /// A particle with a begin delay skips base activation here; Update marks it active once
        /// the delay has run out.
        /// </summary>
        public override void OnActivated()
        {
            if (BeginDelay == TimeSpan.Zero)
            {
                base.OnActivated();
            }
        }

        /// <summary>
        /// The target link is released after the base expiry so an expired particle no longer
        /// receives the target's cues.
        /// </summary>
        protected override void OnExpired()
        {
            base.OnExpired();
            ReleaseTarget();
        }

        /// <summary>
        /// Returns the particle to the state the constructor and field initialisers give, so a
        /// reused instance carries nothing from its last life. Definition, Tint and the event map
        /// are not cleared here.
        /// </summary>
        public override void OnRecycled()
        {
            base.OnRecycled();
            Floor = int.MinValue;
            _positionOffset = Vector3.Zero;
            Force = ZeroFunctionSet.Instance;
            PositionFunctionSet = ZeroFunctionSet.Instance;
            BeginDelay = LifeTimeRemaining = TimeSpan.Zero;
            Gravity = RenderUtilities.Gravity;
            _relativePoint = Vector3.Zero;
            _getRelativePoint = NoRelativePoint;

            WidthDelegate = ParticleSizeFunctionUtilities.Width;
            HeightDelegate = ParticleSizeFunctionUtilities.Height;
            WarpingOptions.Stretch = Stretch.Fill;
            HorizontalJustification = HorizontalJustification.Center;
            VerticalJustification = VerticalJustification.Center;
            IsBuoyant = false;
            CanSpawnParticles = false;
            BouncesRemaining = 0;
            AngleTowardsMomentum = false;
            RotationMomentum = 0f;
            ExpireOnAnimationComplete = false;
            ParticleUndoBehavior = ParticleUndoBehavior.Ignore;
            ParticleLifeTimeEndedAction = ParticleLifeTimeEndedAction.Expire;
            ReleaseTarget();
        }

        private void ReleaseTarget()
        {
            if (Target == null)
            {
                return;
            }

            Target.Cued -= Target_Cued;
            if (Target is PaintableObject paintableObject)
            {
                paintableObject.Expired -= Target_Expired;
            }
            Target = null;
        }

        /// <summary>
        /// Expire-on-complete particles expire on any animation end. Otherwise an Idle animation is
        /// cued again only if the definition asks for idle animations to restart.
        /// </summary>
        private void VisualManager_AnimationEnded(object sender, EventArgs e)
        {
            if (ExpireOnAnimationComplete)
            {
                OnExpired();
            }
            else if (VisualManager.CurrentAnimation.Definition.Cue.Category == GameEvent.Idle &&
                     Definition.RestartIdleAnimationOnFinish)
            {
                Cue(new Cue(GameEvent.Idle), true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null check on VisualManager guards both unsubscriptions; the target is
                // released either way.
                if (VisualManager != null)
                {
                    VisualManager.AnimationEnded -= VisualManager_AnimationEnded;
                    Cued -= PaintableParticle_Cued;
                }
                ReleaseTarget();
            }
            base.Dispose(disposing);
        }
    }
}
