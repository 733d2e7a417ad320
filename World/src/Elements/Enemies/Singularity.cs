/*
 * Tracks whether a player stands still on the singularity's tile, and raises
 * ObjectiveStatusChanged only when that status flips. The status is checked again each time the
 * tile reports an update and after each undo finishes. The tile is hooked once the level-loaded
 * event arrives, and Dispose unhooks the tile, the undo handler and the event subscription.
 */
namespace World.Elements.Enemies
{
    using System;
    using System.Linq;
    using GalraLin;
    using GalraLin.Events;
    using World.Elements.Events;

    /// <summary>
    /// Objective of a Singularity level: complete while a player stands still on its tile.
    /// </summary>
    public class Singularity : Element, IObjective
    {
        private ObjectiveStatus _objectiveStatus;

        public override GameObjectKind Category => GameObjectKind.Singularity;

        public ObjectiveStatus ObjectiveStatus
        {
            get => _objectiveStatus;
            private set
            {
                // Checks that give the same result raise nothing.
                if (_objectiveStatus != value)
                {
                    _objectiveStatus = value;
                    ObjectiveStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ObjectiveStatusChanged;

        public Singularity() : base(true)
        {
            // The undo hook is made here, but the tile hook waits for the level-loaded event,
            // which is when Level[MapLocation] is read.
            UndoStateManager.UndoFinished += UndoStateManager_UndoFinished;
            EventAggregator.Subscribe<LevelLoadedEventArgs>(LevelLoaded);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Flat: blocks neither movement nor sight.
            IsFlammable = false;
            BlocksMovement = false;
            BlocksSight = false;
        }

        private void UndoStateManager_UndoFinished(object sender, EventArgs e)
        {
            EvaluateObjectiveState();
        }

        private void EvaluateObjectiveState()
        {
            // A player in the tile's list counts only if it has stopped moving and its own
            // MapLocation is this tile. For example, a player that is still walking onto the tile
            // leaves the status Incomplete.
            if (Level[MapLocation].Elements.Any(
                t => t.Category == GameObjectKind.Veltatia && !t.IsMoving && t.MapLocation == MapLocation))
            {
                ObjectiveStatus = ObjectiveStatus.Complete;
            }
            else
            {
                ObjectiveStatus = ObjectiveStatus.Incomplete;
            }
        }

        private void LevelLoaded(LevelLoadedEventArgs e)
        {
            Level[MapLocation].TileUpdated += Singularity_TileUpdated;
        }

        private void Singularity_TileUpdated(object sender, EventArgs e)
        {
            EvaluateObjectiveState();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                EventAggregator.Unsubscribe<LevelLoadedEventArgs>(LevelLoaded);
                // Tile and undo handlers are removed only when their owners exist. The aggregator
                // subscription is always removed.
                if (Level != null)
                {
                    Level[MapLocation].TileUpdated -= Singularity_TileUpdated;
                }
                if (UndoStateManager != null)
                {
                    UndoStateManager.UndoFinished -= UndoStateManager_UndoFinished;
                }
            }
            base.Dispose(disposing);
        }
    }
}
