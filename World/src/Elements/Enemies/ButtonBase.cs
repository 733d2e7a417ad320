/*
 * Base class for floor buttons that are pressed while something sight-blocking stands on their
 * tile. It listens to its own tile from the first update and recomputes IsPowered on each tile
 * change. When the button turns off, it calls the OnClick hook, except during an undo. After a
 * release check a cooldown runs, and once it expires the power state is checked again. IsPowered
 * is saved and restored through the undo state manager.
 */
namespace World.Elements.Enemies
{
    using System;
    using System.Linq;
    using GalraLin;
    using Events;

    public abstract class ButtonBase : Element
    {
        /// <summary>
        /// The cooldown length is shared by all buttons and equals the normal move time.
        /// </summary>
        private static TimeSpan _pressedCooldownTime { get; } = GlobalTimeSpans.NormalMoveTime;
        private TimeSpan _pressedCooldownTimeRemaining;

        public event EventHandler IsPoweredChanged;

        private bool _isPowered;

        /// <summary>
        /// The setter acts only on a real change, calling OnPoweredChanged before it raises
        /// IsPoweredChanged.
        /// </summary>
        public bool IsPowered
        {
            get => _isPowered;
            protected set
            {
                if (_isPowered != value)
                {
                    _isPowered = value;
                    OnPoweredChanged();
                    IsPoweredChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public ButtonBase() : base(true) {}

        protected virtual void OnPoweredChanged() {}

        protected override void OnInitialized()
        {
            base.OnInitialized();
            IsPowered = false;
            BlocksSight = false;
            BlocksMovement = false;
        }

        protected override void OnUpdating(UpdatingEventArgs eventArgs)
        {
            base.OnUpdating(eventArgs);
            // Counts the cooldown down by frame time. For example, 50 ms left with an 80 ms frame
            // gives -30 ms, which is clamped to zero before the recheck.
            if (_pressedCooldownTimeRemaining > TimeSpan.Zero)
            {
                _pressedCooldownTimeRemaining -= eventArgs.GameTime.ElapsedGameTime;
                if (_pressedCooldownTimeRemaining <= TimeSpan.Zero)
                {
                    _pressedCooldownTimeRemaining = TimeSpan.Zero;
                    CheckPowerState();
                }
            }
        }
        /// <summary>
        /// Decides whether the button should be on. Something sight-blocking at the button's own
        /// location turns it on. Otherwise the cooldown restarts, and a powered button is released
        /// once the tile holds no sight-blocking element at all.
        /// </summary>
        private void CheckPowerState()
        {
            // If we are destroyed, don't update the power state.  We should have moved onto
            // to another element.
            if (IsDestroyed)
            {
                return;
            }

            // If we are already on, or if we are on cooldown, just wait
            if (IsPowered && _pressedCooldownTimeRemaining > TimeSpan.Zero)
            {
                return;
            }

            // If anything is blocking, power us on.
            if (Level[MapLocation].Elements.Any(t => t.BlocksSight && t.MapLocation == MapLocation))
            {
                IsPowered = true;
            }
            else
            {
                // Each check that finds nothing blocking restarts the cooldown, even if the button
                // stays off.
                _pressedCooldownTimeRemaining = _pressedCooldownTime;
                if (IsPowered)
                {
                    // We were on, we should now turn off.
                    if (!Level[MapLocation].Elements.Any(t => t.BlocksSight))
                    {
                        // The click is skipped while undoing, so that a replayed release does not
                        // repeat side effects such as an alarm.
                        if (!Undo.UndoMachine.IsUndoing)
                        {
                            OnClick();
                        }

                        IsPowered = false;
                    }
                }
            }
        }

        protected virtual void OnClick() {}

        protected override void OnFirstUpdate()
        {
            SetInterestedTiles();
        }

        protected override void OnUndoing()
        {
            // Restoring through the setter raises the power-changed hooks and events whenever the
            // value changes.
            IsPowered = UndoStateManager.Undo<bool>("IsPowered");
            base.OnUndoing();
        }

        protected override void OnUndoStateRequested()
        {
            UndoStateManager.AddUndoState(IsPowered, "IsPowered");
            base.OnUndoStateRequested();
        }

        public override void Destroy(DestroyReason destroyReason = DestroyReason.CleanUp)
        {
            base.Destroy(destroyReason);
            // The tile subscription is dropped after the base destroy, so a destroyed button no
            // longer reacts to its tile.
            ClearInterestedTiles();
        }

        private void SetInterestedTiles()
        {
            Level[MapLocation].TileUpdated += ButtonBase_TileUpdated;
        }

        private void ClearInterestedTiles()
        {
            Level[MapLocation].TileUpdated -= ButtonBase_TileUpdated;
        }

        private void ButtonBase_TileUpdated(object sender, EventArgs e)
        {
            CheckPowerState();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearInterestedTiles();
            }
            base.Dispose(disposing);
        }
    }
}
