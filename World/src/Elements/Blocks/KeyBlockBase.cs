/*
 * Makes a pushable stone block an objective that is complete while its own tile holds an element
 * whose category is ActivatorKind. It fails if it lands in or heads for liquid, or is destroyed
 * for any reason other than CleanUp. Idle and undo re-check the tile, while starting a move clears
 * activation. Both state properties raise their change events only when the value actually
 * changes.
 */
using System;
using System.Linq;
using GalraLin;
using World.Elements.Events;
using World.Elements.Enemies;
using World.Maps;

namespace World.Elements.Blocks
{
    public abstract class KeyBlockBase : StoneBlock, IObjective
    {
        private bool _isActivated;
        private ObjectiveStatus _objectiveState;

        /// <summary>
        /// Get-only with no initializer, so this is the enum's default value unless a subclass
        /// overrides it.
        /// </summary>
        protected virtual GameObjectKind ActivatorKind { get; }

        public event EventHandler ActivatedChanged;
        public event EventHandler ObjectiveStatusChanged;

        public bool IsActivated
        {
            get => _isActivated;
            private set
            {
                // The guard keeps repeated evaluations on idle from raising ActivatedChanged when
                // nothing changed.
                if (_isActivated != value)
                {
                    _isActivated = value;
                    ActivatedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public ObjectiveStatus ObjectiveStatus
        {
            get => _objectiveState;
            private set
            {
                if (_objectiveState != value)
                {
                    _objectiveState = value;
                    ObjectiveStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A tile counts as dangerous if it is liquid or holds a SnapTrap that is neither sleeping
        /// nor already snapped.
        /// </summary>
        public override bool CheckDanger(Tile tile)
        {
            if (tile.TileProperties.IsLiquid) return true;
            for (int e = 0; e < tile.Elements.Count; e++)
            {
                var snapTrap = tile.Elements[e] as SnapTrap;
                if (snapTrap != null && !snapTrap.IsSleeping && !snapTrap.IsSnapped)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // The backing field already starts false, so this raises no event on first
            // initialization.
            IsActivated = false;
        }

        protected override void OnIdle()
        {
            EvaluateIsActivated();
        }

        protected override void OnMovingFinished(ElementMovingFinishedEventArgs movingFinishedEventArgs)
        {
            // Base runs first so StoneBlock can set SurfaceStatus to Submerged on a liquid landing
            // before the check below.
            base.OnMovingFinished(movingFinishedEventArgs);

            // the objective fails if it ends up in water
            if (SurfaceStatus == SurfaceStatus.Submerged)
            {
                ObjectiveFailedEventArgs.Raise(this, DestroyReason.Liquid);
            }
        }

        public override void Destroy(DestroyReason destroyReason = DestroyReason.CleanUp)
        {
            base.Destroy(destroyReason);
            // CleanUp is the default reason, so a plain Destroy() call removes the block without
            // failing the objective or raising any event.
            if (destroyReason == DestroyReason.CleanUp)
                return;

            // Marked Failed before the notification is raised, so handlers see the final status.
            ObjectiveStatus = ObjectiveStatus.Failed;
            ObjectiveFailedEventArgs.Raise(this, destroyReason);
        }

        protected override void OnMovingStarted(ElementMovingStartedEventArgs movingStartedEventArgs)
        {
            base.OnMovingStarted(movingStartedEventArgs);

            // Any move leaves the current tile, so activation is cleared here and restored by the
            // next idle or undo evaluation.
            IsActivated = false;

            // The failure is signalled as the move starts toward liquid, before the block lands.
            if (movingStartedEventArgs.MovingToTile.TileProperties.IsLiquid)
            {
                ObjectiveStatus = ObjectiveStatus.Failed;
                ObjectiveFailingEventArgs.Raise(this);
            }
        }

        protected override void OnUndoing()
        {
            base.OnUndoing();
            // Base restores SurfaceStatus first, so the evaluation uses the undone state.
            EvaluateIsActivated();
        }

        /// <summary>
        /// Activation takes priority over submersion: a submerged block sitting with an activator
        /// on its tile still becomes Complete, not Failed.
        /// </summary>
        private void EvaluateIsActivated()
        {
            // Using Linq to determine if the collection contains elements matching a predicate.
            // https://msdn.microsoft.com/en-us/library/system.linq.enumerable.any.aspx
            // https://msdn.microsoft.com/en-us/library/system.linq.enumerable.contains.aspx
            // https://msdn.microsoft.com/en-us/library/system.linq.enumerable.where.aspx
            var existsOnActivator = Level[MapLocation].Elements.Any(t => t.Category == ActivatorKind);

            if (existsOnActivator)
            {
                IsActivated = true;
            }
            else
            {
                IsActivated = false;
            }

            if (IsActivated)
            {
                ObjectiveStatus = ObjectiveStatus.Complete;
            }
            else if (SurfaceStatus == SurfaceStatus.Submerged)
            {
                ObjectiveStatus = ObjectiveStatus.Failed;
            }
            else
            {
                ObjectiveStatus = ObjectiveStatus.Incomplete;
            }
        }
    }
}
