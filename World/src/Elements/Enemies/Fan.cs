/*
 * An objective that is complete while a stationary stone block rests on the fan's tile. It
 * re-evaluates on every update of its tile, which it watches from level load, and again after
 * every undo. Outside undo, each evaluation that finds exactly one objective left incomplete
 * raises the level's alarm.
 */
namespace World.Elements.Enemies
{
    using System;
    using System.Linq;
    using GalraLin;
    using GalraLin.Events;
    using Microsoft.Xna.Framework.Graphics;
    using World.Elements.Events;

    public class Fan : Element, IObjective
    {
        private ObjectiveStatus _objectiveState;

        public override GameObjectKind Category => GameObjectKind.Fan;

        public ObjectiveStatus ObjectiveStatus
        {
            get => _objectiveState;
            // ObjectiveStatusChanged fires only on an actual change.
            private set
            {
                if (_objectiveState != value)
                {
                    _objectiveState = value;
                    ObjectiveStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ObjectiveStatusChanged;

        public Fan() : base(true)
        {
            UndoStateManager.UndoFinished += UndoStateManager_UndoFinished;
            EventAggregator.Subscribe<LevelLoadedEventArgs>(LevelLoaded);
        }

        private void UndoStateManager_UndoFinished(object sender, EventArgs e)
        {
            EvaluateObjectiveState();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            IsFlammable = false;
            BlocksMovement = false;
            BlocksSight = false;
        }

        private void EvaluateObjectiveState()
        {
            // A stone block still moving onto the tile does not count until it has stopped.
            if (Level[MapLocation].Elements.Any(
                t => t.Category == GameObjectKind.StoneBlock && !t.IsMoving))
            {
                ObjectiveStatus = ObjectiveStatus.Complete;
            }
            else
            {
                ObjectiveStatus = ObjectiveStatus.Incomplete;
            }

            // Alarm system, make sure it works with undo.
            if (!Undo.UndoMachine.IsUndoing)
            {
                // For example, with three objectives and two complete, the alarm is raised, and it
                // is raised again on every later evaluation while that count holds.
                if (Level.Objectives.Where(
                    t => t.ObjectiveStatus == ObjectiveStatus.Incomplete).Count() ==
                    1)
                {
                    Level.RaiseAlarm();
                }
            }
        }

        private void LevelLoaded(LevelLoadedEventArgs e)
        {
            // The tile handler is attached only at level load, once Level and MapLocation are set.
            Level[MapLocation].TileUpdated += Fan_TileUpdated;
        }

        private void Fan_TileUpdated(object sender, EventArgs e)
        {
            EvaluateObjectiveState();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                EventAggregator.Unsubscribe<LevelLoadedEventArgs>(LevelLoaded);
                // Both Level and UndoStateManager are null-checked, since the fan may be disposed
                // before it is fully wired.
                if (Level != null)
                {
                    Level[MapLocation].TileUpdated -= Fan_TileUpdated;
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
