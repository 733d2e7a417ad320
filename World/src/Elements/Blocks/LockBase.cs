using GalraLin;
using GalraLin.Events;
using World.Elements.Events;
using System;
using System.Linq;

namespace World.Elements.Blocks
{
    /// <summary>
    /// A lock is an objective that does not block movement. It is Complete while any element of
    /// ActivatorKind stands on its own tile, and Incomplete otherwise. It never reports Failed.
    /// </summary>
    public abstract class LockBase : Element, IObjective
    {
        private ObjectiveStatus _objectiveState;

        /// <summary>
        /// A GameObjectKind specifying the key that will activate this lock and
        /// create the appropriate ObjectiveStatus.
        /// </summary>
        public abstract GameObjectKind ActivatorKind { get; }

        /// <summary>
        /// Will raise the ObjectiveStatusChanged event when the ObjectiveStatus
        /// is changed.
        /// </summary>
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

        public event EventHandler ObjectiveStatusChanged;

        /// <summary>
        /// This class constructor will subscribe to the EventAggregator's LevelLoaded
        /// event. It can then be sure the LockBase will be initialized with an execution
        /// level.
        /// </summary>
        public LockBase() : base(false)
        {
            // The tile handler cannot be attached here because Level and MapLocation are not yet
            // usable; it waits until the level is loaded.
            EventAggregator.Subscribe<LevelLoadedEventArgs>(LevelLoaded);
        }

        /// <summary>
        /// The LockBase class will exist on a tile until it has an ObjectiveStatus of Complete.
        /// The lock never impedes movement, doesn't block sight and is not flammable.
        /// A lock has no special features for group dependencies or for sizes, so those can be left
        /// using default inherited values.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            BlocksMovement = false;
            BlocksSight = false;
            IsFlammable = false;
        }

        /// <summary>
        /// Subscribe to the Level's TileUpdated event so it will know when
        /// a lock has been interacted with.
        /// </summary>
        private void LevelLoaded(LevelLoadedEventArgs e)
        {
            // The handler is bound to the tile at the lock's location at load time. A lock that
            // moved later would go on watching its original tile.
            Level[MapLocation].TileUpdated += LockBase_TileUpdated;
        }

        /// <summary>
        /// LockBase will eventually be informed when a KeyBlock interacts with it.
        /// When that happens, it can evaluate if the key that has just been moved
        /// on top of the lock is able to open the lock. Then it can update its
        /// ObjectiveStatus accordingly.
        /// </summary>
        private void LockBase_TileUpdated(object sender, EventArgs e)
        {
            // Determines if the location on the map that the LockBase ended up on
            // has any elements that match the activator kind. If it does, then the LockBase
            // objective is complete. If it doesn't, the objective is still incomplete.
            if (Level[MapLocation].Elements.Any(t => t.Category == ActivatorKind))
            {
                ObjectiveStatus = ObjectiveStatus.Complete;
            }
            else
            {
                ObjectiveStatus = ObjectiveStatus.Incomplete;
            }
        }

        /// <summary>
        /// If LockBase is being disposed, make sure to unsubscribe from the EventAggregator
        /// and to unsubscribe the TileUpdated event attached to the Level.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                EventAggregator.Unsubscribe<LevelLoadedEventArgs>(LevelLoaded);
                if (Level != null)
                {
                    // MapLocation must still index the same tile that LevelLoaded subscribed to,
                    // or the handler stays attached.
                    Level[MapLocation].TileUpdated -= LockBase_TileUpdated;
                }
            }
            base.Dispose(disposing);
        }
    }

}
