/*
 * Makes a pushable, pullable enemy that does nothing until the level's alarm starts a wake
 * countdown, then wanders by asking the level's wander search for a direction on each update.
 * OnUpdating spends the countdown first and does nothing else on any frame where it runs. Once
 * awake, a move is tried only while the AI is enabled, the level is not completed, no undo runs,
 * and the squab is idle, not moving and has no Grabber. Ending a move on liquid destroys it.
 * Sleeping state and countdown are saved for undo.
 */
namespace World.Elements.Enemies
{
    using System;
    using GalraLin;
    using Maps;
    using Undo;

    /// <summary>
    /// Enemy that sleeps until the level's alarm wakes it, then wanders the open tiles.
    /// </summary>
    public class Squab : Enemy
    {
        /// <summary>
        /// Positive only during the wake countdown; zero both before the alarm and after waking.
        /// </summary>
        private TimeSpan _wakeTimeRemaining;

        public event EventHandler Waking;

        public bool IsSleeping { get; private set; }

        public override GameObjectKind Category => GameObjectKind.Squab;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            IsSleeping = true;
            _wakeTimeRemaining = TimeSpan.Zero;
            IsPushable = true;
            IsPullable = true;
        }

        protected override void OnLevelRegistered()
        {
            base.OnLevelRegistered();
            Level.AlarmRaised += Level_AlarmRaised;
        }

        private void Level_AlarmRaised(object sender, EventArgs e)
        {
            // Waking takes WakeupTime; the squab stays asleep until it has passed.
            if (IsDestroyed || !IsSleeping || _wakeTimeRemaining > TimeSpan.Zero) return;
            _wakeTimeRemaining = GlobalTimeSpans.WakeupTime;
            Waking?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Tile test handed to the wander search: the tile must be inside the playable area, with
        /// neither liquid nor blocked movement.
        /// </summary>
        public bool IsPassable(Tile tile)
        {
            return Level.IsPlayableLocation(tile.MapLocation)
                && !tile.TileProperties.IsLiquid
                && !tile.TileProperties.IsMovementBlocked;
        }

        protected override void OnUpdating(Events.UpdatingEventArgs eventArgs)
        {
            base.OnUpdating(eventArgs);
            if (_wakeTimeRemaining > TimeSpan.Zero)
            {
                _wakeTimeRemaining -= eventArgs.GameTime.ElapsedGameTime;
                if (_wakeTimeRemaining <= TimeSpan.Zero)
                {
                    _wakeTimeRemaining = TimeSpan.Zero;
                    IsSleeping = false;
                }
                // The update that finishes waking also returns, so the first wander move comes on
                // the next update. Unlike SnapTrap, no Awake event is raised.
                return;
            }
            if (IsSleeping || Level.IsLevelCompleted || !IsAIEnabled || UndoMachine.IsUndoing) return;
            if (AttemptToMove && !IsMoving && IsIdle && Grabber == null)
            {
                int stepsTaken;
                var direction = Level.WanderSearch.GetDirection(MapLocation, MapLocation, IsPassable, Facing, out stepsTaken);
                // Direction.None means the search found no passable way, so the squab is marked
                // trapped and does not move.
                if (direction == Direction.None)
                {
                    IsTrapped = true;
                    return;
                }
                // Facing is set before Move and is passed to the search again on the next attempt.
                Facing = direction;
                Move(direction, MovementType.Voluntary);
            }
        }

        protected override void OnMovingFinished(ElementMovingFinishedEventArgs movingFinishedEventArgs)
        {
            if (movingFinishedEventArgs.MovedToTile.TileProperties.IsLiquid)
            {
                // Destroy runs before the base handler, so the base sees a squab that is already
                // destroyed.
                Destroy(DestroyReason.Liquid);
            }
            base.OnMovingFinished(movingFinishedEventArgs);
        }

        protected override void OnUndoing()
        {
            IsSleeping = UndoStateManager.Undo<bool>(nameof(IsSleeping));
            _wakeTimeRemaining = UndoStateManager.Undo<TimeSpan>(nameof(_wakeTimeRemaining));
            base.OnUndoing();
        }

        protected override void OnUndoStateRequested()
        {
            UndoStateManager.AddUndoState(IsSleeping, nameof(IsSleeping));
            UndoStateManager.AddUndoState(_wakeTimeRemaining, nameof(_wakeTimeRemaining));
            base.OnUndoStateRequested();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Level != null)
            {
                // Only the alarm handler needs removing here; the squab has no aggregator or tile
                // subscriptions.
                Level.AlarmRaised -= Level_AlarmRaised;
            }
            base.Dispose(disposing);
        }
    }
}
