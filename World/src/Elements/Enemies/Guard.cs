namespace World.Elements.Enemies
{
    using System;
    using GalraLin;
    using Maps;
    using Player;
    using Undo;

    /// <summary>
    /// Enemy that sleeps until the level's alarm wakes it, then walks toward the nearest player
    /// and attacks it once it stands next to it.
    /// </summary>
    public class Guard : Enemy
    {
        private TimeSpan _wakeTimeRemaining;
        private Veltatia _target;

        public event EventHandler Waking;
        public event EventHandler Attacking;

        public bool IsSleeping { get; private set; }

        public override GameObjectKind Category => GameObjectKind.Guard;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Asleep, a guard is carried like a block: it can be pushed, dragged and grabbed.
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
            // Waking takes WakeupTime; the guard stays asleep until it has passed.
            if (IsDestroyed || !IsSleeping || _wakeTimeRemaining > TimeSpan.Zero) return;
            _wakeTimeRemaining = GlobalTimeSpans.WakeupTime;
            Waking?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Tiles the guard walks over: dry, open, playable tiles, and the tile of the player it
        /// is after.
        /// </summary>
        public bool IsPassable(Tile tile)
        {
            if (_target != null && tile.MapLocation == _target.MapLocation)
            {
                return true;
            }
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
                return;
            }
            if (IsSleeping || Level.IsLevelCompleted || !IsAIEnabled || UndoMachine.IsUndoing) return;
            if (AttemptToMove && !IsMoving && IsIdle && Grabber == null)
            {
                Direction bestDirection = Direction.None;
                int bestSteps = int.MaxValue;
                for (int i = 0; i < Level.Players.Count; i++)
                {
                    Veltatia player = Level.Players[i];
                    if (player.IsDestroyed) continue;
                    if (DirectionXNAInterop.IsAdjacent(MapLocation, player.MapLocation))
                    {
                        // A player next to the guard is hit once it stands still; until then the guard waits.
                        if (!player.IsMoving)
                        {
                            Attack(player);
                        }
                        return;
                    }
                    _target = player;
                    int steps;
                    var direction = Level.AStarSearch.GetDirection(MapLocation, player.MapLocation, IsPassable, Direction.None, out steps);
                    _target = null;
                    if (direction != Direction.None && steps < bestSteps)
                    {
                        bestSteps = steps;
                        bestDirection = direction;
                    }
                }
                if (bestDirection == Direction.None)
                {
                    // With no way to any player the guard is trapped until a neighbouring tile
                    // changes.
                    IsTrapped = true;
                    return;
                }
                Facing = bestDirection;
                Move(bestDirection, MovementType.Voluntary);
            }
        }

        private void Attack(Veltatia player)
        {
            Facing = DirectionXNAInterop.DirectionFromPoint(player.MapLocation - MapLocation);
            Attacking?.Invoke(this, EventArgs.Empty);
            player.Destroy(DestroyReason.Whacked);
        }

        protected override void OnMovingFinished(ElementMovingFinishedEventArgs movingFinishedEventArgs)
        {
            if (movingFinishedEventArgs.MovedToTile.TileProperties.IsLiquid)
            {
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
                Level.AlarmRaised -= Level_AlarmRaised;
            }
            base.Dispose(disposing);
        }
    }
}
