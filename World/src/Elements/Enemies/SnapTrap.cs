/*
 * Makes a floor trap that sleeps until the level's alarm, counts down a wake time, then destroys
 * the first solid element found resting on its tile and stays snapped afterwards. The alarm
 * handler starts the countdown. OnUpdating spends it against elapsed game time and clears
 * IsSleeping. The tile's finished-moving handler, hooked once the level has loaded, does the snap.
 * The sleeping, snapped and countdown state is saved and restored through the undo state manager,
 * and Dispose detaches from the aggregator, the alarm and the tile.
 */
namespace World.Elements.Enemies
{
    using System;
    using System.Linq;
    using GalraLin;
    using GalraLin.Events;
    using World.Elements.Events;

    /// <summary>
    /// Trap that sleeps until the level's alarm wakes it. Awake and not yet snapped, it snaps the
    /// element that ends its move on the trap's tile.
    /// </summary>
    public class SnapTrap : Element
    {
        /// <summary>
        /// Time left until the trap wakes. It is zero both before the alarm and after waking, so
        /// only a positive value marks a wake in progress.
        /// </summary>
        private TimeSpan _wakeTimeRemaining;

        public event EventHandler Waking;
        public event EventHandler Awake;
        public event EventHandler<Element> Snapping;

        public bool IsSleeping { get; private set; }
        public bool IsSnapped { get; private set; }

        public override GameObjectKind Category => GameObjectKind.SnapTrap;

        public SnapTrap() : base(true)
        {
            // LevelLoaded indexes Level by MapLocation, so hooking the tile waits for that event
            // rather than happening here.
            EventAggregator.Subscribe<LevelLoadedEventArgs>(LevelLoaded);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // The trap lies flat: it blocks neither movement nor sight.
            BlocksMovement = false;
            BlocksSight = false;
            IsFlammable = false;
            IsSleeping = true;
            IsSnapped = false;
            _wakeTimeRemaining = TimeSpan.Zero;
        }

        protected override void OnLevelRegistered()
        {
            base.OnLevelRegistered();
            Level.AlarmRaised += Level_AlarmRaised;
        }

        private void LevelLoaded(LevelLoadedEventArgs e)
        {
            // The trap's category value is passed as this handler's priority among the tile's
            // finished-moving handlers.
            Level[MapLocation].PrioritizedElementFinishedMovingToTile.Add(Tile_ElementFinishedMovingToTile, (int)Category);
        }

        private void Level_AlarmRaised(object sender, EventArgs e)
        {
            // A repeat alarm during the countdown or after waking is ignored, so the countdown is
            // not restarted and Waking is raised once per wake.
            if (IsDestroyed || !IsSleeping || _wakeTimeRemaining > TimeSpan.Zero) return;
            _wakeTimeRemaining = GlobalTimeSpans.WakeupTime;
            Waking?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnUpdating(UpdatingEventArgs eventArgs)
        {
            base.OnUpdating(eventArgs);
            if (_wakeTimeRemaining > TimeSpan.Zero)
            {
                // For example, with a one-second wake time and 16 ms frames, the sixty-third
                // update takes the value below zero. The overshoot is then clamped back to zero so
                // the field reads as idle again.
                _wakeTimeRemaining -= eventArgs.GameTime.ElapsedGameTime;
                if (_wakeTimeRemaining <= TimeSpan.Zero)
                {
                    _wakeTimeRemaining = TimeSpan.Zero;
                    IsSleeping = false;
                    Awake?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void Tile_ElementFinishedMovingToTile(object sender, EventArgs e)
        {
            // Nothing snaps while an undo runs. IsSnapped makes the trap fire at most once until
            // undo restores the flag.
            if (IsDestroyed || IsSleeping || IsSnapped || Undo.UndoMachine.IsUndoing) return;
            // The element that came to rest here is the solid one on the tile; one that is only
            // passing through is still moving.
            Element victim = Level[MapLocation].Elements.FirstOrDefault(
                t => t != this && t.BlocksMovement && !t.IsMoving && t.MapLocation == MapLocation);
            if (victim == null) return;
            // IsSnapped is set before Snapping is raised and the victim destroyed, so handlers
            // already see the trap as snapped.
            IsSnapped = true;
            Snapping?.Invoke(this, victim);
            victim.Destroy(DestroyReason.SnapTrapped);
        }

        protected override void OnUndoing()
        {
            // Each field is read back under the same name it was saved under in
            // OnUndoStateRequested.
            IsSleeping = UndoStateManager.Undo<bool>(nameof(IsSleeping));
            IsSnapped = UndoStateManager.Undo<bool>(nameof(IsSnapped));
            _wakeTimeRemaining = UndoStateManager.Undo<TimeSpan>(nameof(_wakeTimeRemaining));
            base.OnUndoing();
        }

        protected override void OnUndoStateRequested()
        {
            UndoStateManager.AddUndoState(IsSleeping, nameof(IsSleeping));
            UndoStateManager.AddUndoState(IsSnapped, nameof(IsSnapped));
            UndoStateManager.AddUndoState(_wakeTimeRemaining, nameof(_wakeTimeRemaining));
            base.OnUndoStateRequested();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The aggregator subscription is dropped even if no level is attached; the alarm
                // and tile handlers are removed only when one is.
                EventAggregator.Unsubscribe<LevelLoadedEventArgs>(LevelLoaded);
                if (Level != null)
                {
                    Level.AlarmRaised -= Level_AlarmRaised;
                    Level[MapLocation].PrioritizedElementFinishedMovingToTile.Remove(Tile_ElementFinishedMovingToTile);
                }
            }
            base.Dispose(disposing);
        }
    }
}
