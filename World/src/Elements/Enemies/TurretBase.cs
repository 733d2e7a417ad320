/*
 * Turret enemy that watches one target region per cardinal direction and fires at the best target
 * it finds. Player moves, region tile updates, the turret's own moves, the reload timer and the
 * end of an undo all lead into EvaluateTarget. EvaluateTarget checks every region, sorts their
 * shared state objects and reports the first one through OnTargetStatusChanged, which fires only
 * on a Sighted result with no reload time left. A turret placed with a facing patrols back and
 * forth, and one placed without a facing stays put. OnLevelRegistered builds the regions that
 * EvaluateTarget and ClearTargetRegions index without a null check.
 */
using GalraLin;
using GalraLin.Events;
using GalraLin.Maps;
using GalraLin.Timers;
using GalraLin.Turret;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using World.Elements.Events;
using World.Maps;
using World.Maps.Search;
using World.Undo;

namespace World.Elements.Enemies
{
    public abstract class TurretBase : Enemy
    {
        /// <summary>
        /// One-second cooldown started by each shot; while time remains, a Sighted result is
        /// reported as Reloading, and when it elapses the target is evaluated again.
        /// </summary>
        UpdateTimer ReloadTimer = new UpdateTimer(TimeSpan.FromSeconds(1));
        /// <summary>
        /// Quarter-second window started by each shot; while it runs, EvaluateTarget returns at
        /// once, so nothing is evaluated or fired.
        /// </summary>
        private UpdateTimer ReactivateTimer = new UpdateTimer(TimeSpan.FromSeconds(.25));
        #region public TurretBaseKind TurretBaseKind { get; private set; }

        public TurretBaseKind TurretBaseKind { get; private set; }
        #endregion

        #region public event EventHandler<TurretTargetState> TargetStatusChanged; 
        public event EventHandler<TurretTargetState> TargetStatusChanged;
        #endregion

        #region public event EventHandler<TurretTargetState> TurretFiring;
        public event EventHandler<TurretTargetState> TurretFiring;
        #endregion

        #region private List<TurretTargetState> TurretTargetStates { get { return _turretTargetStates; } }

        /// <summary>
        /// Holds the same state objects the regions own, in region order until the first sort; each
        /// evaluation re-sorts it in place so index 0 is the state to act on.
        /// </summary>
        private List<TurretTargetState> TurretTargetStates { get { return _turretTargetStates; } }
        #endregion

        #region protected ReadOnlyCollection<TurretTargetRegion> TurretTargetRegions { get; private set; }

        protected ReadOnlyCollection<TurretTargetRegion> TurretTargetRegions { get; private set; }

        #endregion

        private Direction _initialFacing;
        private List<TurretTargetState> _turretTargetStates = new List<TurretTargetState>();
        private int _evalutationCount;

        /// <summary>
        /// Every subscription made here is removed again in Dispose.
        /// </summary>
        public TurretBase()
        {
            IsFlammable = false;
            BlocksSight = true;
            EventAggregator.Subscribe<UndoStartedEventArgs>(UndoStarted);
            EventAggregator.Subscribe<LevelLoadedEventArgs>(LevelLoaded);
            UndoStateManager.UndoFinished += UndoStateManager_UndoFinished;
            ReloadTimer.Elapsed += ReloadTimer_Elapsed;
        }

        private void ReloadTimer_Elapsed(object sender, EventArgs e)
        {
            EvaluateTarget();
        }

        /// <summary>
        /// Used as the passability test for the patrol search: a tile counts only if it is a
        /// playable location and is neither liquid nor movement-blocked.
        /// </summary>
        public bool IsPassable(Tile tile)
        {
            if (!Level.IsPlayableLocation(tile.MapLocation)
                || tile.TileProperties.IsLiquid
                || tile.TileProperties.IsMovementBlocked)
            {
                return false;
            }
            return true;
        }

        protected override void OnUpdating(UpdatingEventArgs eventArgs)
        {
            // The timers advance before the early return below, so cooldowns keep running after
            // the level completes or while AI is off.
            ReloadTimer.Update(eventArgs.GameTime.ElapsedGameTime);
            ReactivateTimer.Update(eventArgs.GameTime.ElapsedGameTime);
            base.OnUpdating(eventArgs);
            if (Level.IsLevelCompleted || !IsAIEnabled) return;
            if (AttemptToMove && !IsMoving && IsIdle)
            {
                int stepsTaken;
                // The search result becomes the new facing even when it is None; None marks the
                // turret as trapped and it does not move.
                var direction = Level.BackAndForthSearch.GetDirection(MapLocation, MapLocation, IsPassable, Facing, out stepsTaken);
                Facing = direction;
                if (direction == Direction.None)
                {
                    IsTrapped = true;
                    return;
                }
                Move(direction, MovementType.Voluntary);
            }
        }

        protected override void OnLevelRegistered()
        {
            base.OnLevelRegistered();

            var targetRegions = new List<TurretTargetRegion>();
            // Each region's sight state goes into TurretTargetStates, so that list always has one
            // entry per region.
            for (int i = 0; i < DirectionUtilities.CardinalDirections.Count; i++)
            {
                var turretTargetRegion = new TurretTargetRegion(DirectionUtilities.CardinalDirections[i], Level, this);
                turretTargetRegion.InterestedTilesUpdated += TurretTargetRegion_InterestedTilesUpdated;
                targetRegions.Add(turretTargetRegion);
                TurretTargetStates.Add(turretTargetRegion.TurretTargetSightState);
            }
            TurretTargetRegions = new ReadOnlyCollection<TurretTargetRegion>(targetRegions);
        }

        private void LevelLoaded(LevelLoadedEventArgs e)
        {
            // Player hooks are made once the level has loaded, and Dispose removes them only if
            // Level is still set.
            for (int i = 0; i < Level.Players.Count; i++)
            {
                Level.Players[i].MovingStarted += Player_MovingStarted;
                Level.Players[i].Moved += Player_Moved;
            }
        }

        private void Player_Moved(object sender, EventArgs e)
        {
            EvaluateTarget();
        }

        private void Player_MovingStarted(object sender, ElementMovingStartedEventArgs e)
        {
            EvaluateTarget();
        }

        private void TurretTargetRegion_InterestedTilesUpdated(object sender, EventArgs e)
        {
            EvaluateTarget();
        }

        protected override void OnSetFromMarker(ElementMarker marker)
        {
            base.OnSetFromMarker(marker);
            // Kept so that OnFreed can turn the turret back to its placed facing.
            _initialFacing = marker.Facing;
            // A marker with no facing gives a Stationary turret; any facing gives
            // a Wheeled one that patrols.
            if (_initialFacing == Direction.None)
            {
                AttemptToMove = false;
                TurretBaseKind = TurretBaseKind.Stationary;
                return;
            }
            TurretBaseKind = TurretBaseKind.Wheeled;
        }

        public override bool CanMove(Direction direction, Element pusher, Element grabber, MovementType movementType = MovementType.Voluntary)
        {
            // A static lock can never push the turret; other pushers, or none, fall through to the
            // base rules.
            if (pusher != null
                && pusher.Category == GameObjectKind.StaticLock)
            {
                return false;
            }
            return base.CanMove(direction, pusher, grabber, movementType);
        }

        protected virtual void Fire(TurretTargetState turretTargetState)
        {
            // Starting both timers means later sightings read Reloading for one second, and no
            // evaluation runs for the first quarter second.
            ReloadTimer.Start();
            ReactivateTimer.Start();
            TurretFiring?.Invoke(this, turretTargetState);
        }

        protected override void OnFreed()
        {
            base.OnFreed();
            Facing = _initialFacing;
        }

        protected override void OnMovingStarted(ElementMovingStartedEventArgs movingStartedEventArgs)
        {
            base.OnMovingStarted(movingStartedEventArgs);
            EvaluateTarget();
        }

        public override void Destroy(DestroyReason destroyReason = DestroyReason.CleanUp)
        {
            base.Destroy(destroyReason);
        }

        protected override void OnMovingFinished(ElementMovingFinishedEventArgs movingFinishedEventArgs)
        {
            // The liquid check runs before the evaluations below. Targeting is then refreshed both
            // before and after the base's arrival handling, so the result reflects whatever that
            // handling changes.
            if (movingFinishedEventArgs.MovedToTile.TileProperties.IsLiquid)
            {
                Destroy(DestroyReason.Liquid);
            }
            EvaluateTarget();
            base.OnMovingFinished(movingFinishedEventArgs);
            EvaluateTarget();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Set at initialization, which overrides any earlier value, so every turret can be
            // pushed apart from the static-lock case in CanMove.
            IsPushable = true;
        }

        protected void EvaluateTarget()
        {
            // The reactivation check comes before the counter and the other guards. During the
            // post-shot window, even the count is skipped.
            if (ReactivateTimer.HasTimeRemaining) return;
            _evalutationCount++;
            // While undoing, the region states are left as they are; the UndoFinished handler
            // evaluates once the undo completes.
            if (UndoMachine.IsUndoing || !IsAIEnabled) return;
            if (IsDestroyed || Level.IsLevelCompleted) return;
            for (int i = 0; i < TurretTargetRegions.Count; i++)
            {
                TurretTargetRegions[i].CheckTarget();
            }
            // The comparer orders by the sight state's numeric value, then by shorter distance,
            // then by non-deemphasized first. For example, two equal sight states at distances 2
            // and 5 put the distance-2 state first.
            TurretTargetStates.Sort(TurretTargetStateComparer.Instance);
            OnTargetStatusChanged(TurretTargetStates[0]);
        }

        protected void ClearTargetRegions()
        {
            // Called when an undo starts, so stale tiles from before the undo are dropped.
            for (int i = 0; i < TurretTargetRegions.Count; i++)
            {
                TurretTargetRegions[i].ClearInterestedTiles();
            }
        }

        protected virtual void OnTargetStatusChanged(TurretTargetState targetStatusChangedEventArgs)
        {
            // If the reload timer hasn't elapsed, report the target as reloading instead of firing.
            if (targetStatusChangedEventArgs.TargetSightState == TargetSightState.Sighted
                && ReloadTimer.HasTimeRemaining)
            {
                targetStatusChangedEventArgs.TargetSightState = TargetSightState.Reloading;
            }
            // The downgrade above changes the shared state object in TurretTargetStates itself, so
            // listeners and later sorts see Reloading. A shot follows only if the state is still
            // Sighted.
            TargetStatusChanged?.Invoke(this, targetStatusChangedEventArgs);
            if (targetStatusChangedEventArgs.TargetSightState == TargetSightState.Sighted)
            {
                Fire(targetStatusChangedEventArgs);
            }
        }


        protected override void OnUndoing()
        {
            // Reads back the value stored under the same key in OnUndoStateRequested, so the two
            // keys must match.
            ReloadTimer.Restore(UndoStateManager.Undo<TimeSpan>("ReloadTimer"));
            base.OnUndoing();
        }

        protected override void OnUndoStateRequested()
        {
            UndoStateManager.AddUndoState(ReloadTimer.TimeRemaining, "ReloadTimer");
            base.OnUndoStateRequested();
        }

        private void UndoStateManager_UndoFinished(object sender, EventArgs e)
        {
            EvaluateTarget();
        }

        private void UndoStarted(UndoStartedEventArgs e)
        {
            ClearTargetRegions();
        }

        protected override void Dispose(bool disposing)
        {
            // Each step is guarded because the timer, undo manager, level or regions may be null,
            // for example when the turret was never registered with a level. The timer and region
            // list are nulled so that a second Dispose skips them.
            if (disposing)
            {
                EventAggregator.Unsubscribe<UndoStartedEventArgs>(UndoStarted);
                EventAggregator.Unsubscribe<LevelLoadedEventArgs>(LevelLoaded);
                if (ReloadTimer != null)
                {
                    ReloadTimer.Elapsed -= ReloadTimer_Elapsed;
                    ReloadTimer.Stop();
                    ReloadTimer = null;
                }
                if (UndoStateManager != null)
                {
                    UndoStateManager.UndoFinished -= UndoStateManager_UndoFinished;
                }
                if (Level != null)
                {
                    for (int i = 0; i < Level.Players.Count; i++)
                    {
                        Level.Players[i].MovingStarted -= Player_MovingStarted;
                        Level.Players[i].Moved -= Player_Moved;
                    }
                }
                if (TurretTargetRegions != null)
                {
                    for (int i = 0; i < TurretTargetRegions.Count; i++)
                    {
                        TurretTargetRegions[i].InterestedTilesUpdated -= TurretTargetRegion_InterestedTilesUpdated;
                        TurretTargetRegions[i].Dispose();
                    }
                    TurretTargetRegions = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
