/*
 * A bollard that retracts while the level's power source is powered and extends again when power
 * is lost, but only if nothing else stands on its tile. It watches the power source and its own
 * tile, and it rechecks whenever either of them changes. It drops these subscriptions for the
 * length of an undo, then subscribes again and rechecks power once the undo has finished.
 */
namespace World.Elements.Enemies
{
    using System;
    using GalraLin;
    using World.Undo;

    public class Bollard : Element
    {
        public override GameObjectKind Category =>
            GameObjectKind.Bollard;

        /// <summary>
        /// A new bollard starts extended, blocking both movement and sight.
        /// </summary>
        public bool IsExtended { get; private set; } = true;
        public event EventHandler Retracting;
        public event EventHandler Extending;

        private bool _isDisposed;

        public Bollard() : base(true)
        {
            // Undo notifications are wired in the constructor, while the power and tile
            // subscriptions wait for the first update.
            UndoStateManager.UndoStarted += UndoStateManager_UndoStarted;
            UndoStateManager.UndoFinished += UndoStateManager_UndoFinished;
        }

        private void Retract()
        {
            IsExtended = false;
            BlocksMovement = false;
            BlocksSight = false;

            // The tile is told to recompute its states after the blocking flags change, so that it
            // reflects the bollard's new passability.
            Level[MapLocation].UpdateTileStates();
            Retracting?.Invoke(this, EventArgs.Empty);
        }

        private void Extend()
        {
            IsExtended = true;
            BlocksMovement = true;
            BlocksSight = true;

            Level[MapLocation].UpdateTileStates();
            Extending?.Invoke(this, EventArgs.Empty);
        }

        private bool CanExtend()
        {
            // If we are standing on anything, no, we can't extend.
            if (Level[MapLocation].Elements.Count > 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Subscriptions are made here rather than in the constructor because they need Level and
        /// the bollard's placed location.
        /// </summary>
        protected override void OnFirstUpdate()
        {
            SetInterestedTiles();
        }

        private void SetInterestedTiles()
        {
            Level.PowerSource.IsPoweredChanged += PowerSource_IsPoweredChanged;
            Level[MapLocation].TileUpdated += Bollard_TileUpdated;
        }

        private void ClearInterestedTiles()
        {
            Level.PowerSource.IsPoweredChanged -= PowerSource_IsPoweredChanged;
            Level[MapLocation].TileUpdated -= Bollard_TileUpdated;
        }

        /// <summary>
        /// After an undo the restored power state may no longer match the bollard, so it subscribes
        /// again and reconciles at once.
        /// </summary>
        private void UndoStateManager_UndoFinished(object sender, EventArgs e)
        {
            SetInterestedTiles();
            CheckPowerState();
        }

        /// <summary>
        /// Unsubscribing while an undo runs stops restored tile and power changes from triggering
        /// retracts or extends partway through.
        /// </summary>
        private void UndoStateManager_UndoStarted(object sender, EventArgs e)
        {
            ClearInterestedTiles();
        }

        protected override void OnUndoing()
        {
            // Retract or Extend runs only when the restored value differs, so the blocking flags,
            // the tile update and the events stay consistent with IsExtended.
            var wasExtended = UndoStateManager.Undo<bool>("IsExtended");
            if (wasExtended != IsExtended)
            {
                if (wasExtended)
                {
                    Extend();
                }
                else
                {
                    Retract();
                }
            }

            base.OnUndoing();
        }

        protected override void OnUndoStateRequested()
        {
            // The key must match the one read back in OnUndoing.
            UndoStateManager.AddUndoState(IsExtended, "IsExtended");
            base.OnUndoStateRequested();
        }

        private void CheckPowerState()
        {
            // With power on, an extended bollard retracts. With power off, a retracted bollard
            // extends only if CanExtend finds its tile clear. In every other case it stays as it
            // is.
            if (IsExtended && Level.PowerSource.IsPowered)
            {
                // If we are extended and the generator is powered, retract.
                Retract();
            }
            else if (!IsExtended && !Level.PowerSource.IsPowered && CanExtend())
            {
                // if we are not powered, and there isn't anything on top of us, extend.
                Extend();
            }
        }

        private void Bollard_TileUpdated(object sender, EventArgs e)
        {
            CheckPowerState();
        }

        private void PowerSource_IsPoweredChanged(object sender, EventArgs e)
        {
            CheckPowerState();
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes sure the handlers are removed only once, even if Dispose is called
            // again.
            if (!_isDisposed)
            {
                ClearInterestedTiles();
            }
            _isDisposed = true;
            base.Dispose(disposing);
        }
    }
}
