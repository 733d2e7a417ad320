/*
 * Models an egg that the player pushes onto a nest, waits to hatch, and then stands beside to
 * finish the level. Moving onto a tile with a Nest locks the egg in place and starts a timer in
 * OnUpdating, which raises Hatching at each interval and Hatched at the end. Hatching, player
 * idling and finished undos all call EvaluateObjectiveStatus, which completes the objective when a
 * free, still player is adjacent. Liquid fails the objective when a move into it starts and again
 * through destruction when that move ends. Hatch progress and nest state are saved and restored
 * through UndoStateManager under fixed string keys.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using GalraLin;
using GalraLin.Events;
using World.Undo;
using World.Elements.Events;
using World.Elements.Enemies;

namespace World.Elements.Player
{
    public class Egg : Element, IObjective
    {
        #region Private Fields

        /// <summary>
        /// Index passed with each Hatching event. It counts up from 0 and is saved for undo.
        /// </summary>
        private int _currentHatchInterval;
        private ObjectiveStatus _objectiveStatus;
        /// <summary>
        /// Number of Hatching events raised before Hatched. The total hatch time is one interval
        /// longer than this count.
        /// </summary>
        private static int _hatchingLevels = 3;
        private static TimeSpan _hatchIntervalTime = new TimeSpan(0, 0, 0, 0, 350);

        #endregion

        #region Public Fields

        public override GameObjectKind Category
        {
            get { return GameObjectKind.Egg; }
        }
        public TimeSpan HatchTimeRemaining { get; private set; }
        public TimeSpan HatchIntervalTimeRemaining { get; private set; }
        public bool IsNested { get; private set; }
        public bool IsHatched { get; private set; }
        /// <summary>
        /// Raises ObjectiveStatusChanged only when the value actually changes, so repeated
        /// Incomplete assignments from player moves raise nothing.
        /// </summary>
        public ObjectiveStatus ObjectiveStatus
        {
            get { return _objectiveStatus; }
            private set
            {
                if (_objectiveStatus != value)
                {
                    _objectiveStatus = value;
                    if (ObjectiveStatusChanged != null)
                        ObjectiveStatusChanged(this, EventArgs.Empty);
                }
            }
        }
        public static int HatchingLevels { get { return _hatchingLevels; } }
        public static TimeSpan HatchIntervalTime { get { return _hatchIntervalTime; } }

        #endregion

        #region Public Events

        public event EventHandler Nested;
        public event EventHandler<int> Hatching;
        public event EventHandler Hatched;
        public event EventHandler ObjectiveStatusChanged;

        #endregion

        #region Constructor

        /// <summary>
        /// Both subscriptions made here are removed again in Dispose.
        /// </summary>
        public Egg()
            : base(true)
        {
            EventAggregator.Subscribe<LevelLoadedEventArgs>(LevelLoaded);
            UndoStateManager.UndoFinished += UndoStateManager_UndoFinished;
        }

        #endregion

        #region Protected Methods

        protected override void OnInitialized()
        {
            base.OnInitialized();

            _currentHatchInterval = 0;
            HatchIntervalTimeRemaining = _hatchIntervalTime;
            HatchTimeRemaining = TimeSpan.Zero;

            // The inclusive bound adds _hatchingLevels + 1 intervals. With 3 levels and 350 ms,
            // HatchTimeRemaining starts at 4 × 350 = 1400 ms.
            for (int i = 0; i <= _hatchingLevels; i++)
            {
                HatchTimeRemaining += _hatchIntervalTime;
            }

            ObjectiveStatus = ObjectiveStatus.Incomplete;
            IsFlammable = false;
            IsPullable = IsPushable = true;
            IsNested = false;
            IsHatched = false;
        }

        /// <summary>
        /// An egg is in danger on any liquid tile, or on a tile with a snap trap that is neither
        /// sleeping nor already snapped.
        /// </summary>
        public override bool CheckDanger(World.Maps.Tile tile)
        {
            // Check for liquid
            if (tile.TileProperties.IsLiquid)
            {
                return true;
            }

            // Check for snap traps
            for (int i = 0; i < tile.Elements.Count; i++)
            {
                SnapTrap snapTrap = tile.Elements[i] as SnapTrap;
                if (snapTrap != null
                    && !snapTrap.IsSleeping
                    && !snapTrap.IsSnapped)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnMovingStarted(ElementMovingStartedEventArgs movingStartedEventArgs)
        {
            base.OnMovingStarted(movingStartedEventArgs);

            // Fails the objective as soon as a move into liquid begins, before OnMovingFinished
            // destroys the egg on arrival.
            if (movingStartedEventArgs.MovingToTile.TileProperties.IsLiquid)
            {
                ObjectiveStatus = World.Elements.ObjectiveStatus.Failed;
                ObjectiveFailingEventArgs.Raise(this);
            }
        }

        protected override void OnMovingFinished(ElementMovingFinishedEventArgs movingFinishedEventArgs)
        {
            // The nest test comes first, so a tile holding a Nest nests the egg even if that tile
            // is liquid.
            Nest nest = movingFinishedEventArgs.MovedToTile.Elements.OfType<Nest>().FirstOrDefault();
            if (nest != null)
            {
                // Once nested, the egg can be neither pushed nor pulled. OnUndoing later rebuilds
                // these flags from the restored IsNested.
                nest.IsNested = true;
                IsNested = true;
                IsPushable = false;
                IsPullable = false;
                if (Nested != null)
                    Nested(this, EventArgs.Empty);
            }
            else if (movingFinishedEventArgs.MovedToTile.TileProperties.IsLiquid)
            {
                Destroy(DestroyReason.Liquid);
            }

            base.OnMovingFinished(movingFinishedEventArgs);
        }

        protected override void OnUpdating(UpdatingEventArgs e)
        {
            // Must handle movement
            base.OnUpdating(e);

            // The timer runs only while the egg is nested and stops once it reaches zero, so
            // Hatched fires once per hatch.
            if (IsNested && HatchTimeRemaining > TimeSpan.Zero)
            {
                HatchTimeRemaining -= e.GameTime.ElapsedGameTime;
                HatchIntervalTimeRemaining -= e.GameTime.ElapsedGameTime;

                // With 1400 ms total and 350 ms intervals, Hatching fires with 0, 1 and 2 near
                // 350, 700 and 1050 ms. At 1400 ms this branch wins over the interval branch.
                if (HatchTimeRemaining <= TimeSpan.Zero)
                {
                    HatchTimeRemaining = TimeSpan.Zero;
                    IsHatched = true;
                    if (Hatched != null)
                        Hatched(this, EventArgs.Empty);

                    // Doing this to natively update the visual state of the tile, no greater reason for it being here
                    Level.Tiles[MapLocation.X, MapLocation.Y].UpdateTileStates(false);

                    Level.RaiseAlarm();

                    EvaluateObjectiveStatus();
                }
                else if (HatchIntervalTimeRemaining <= TimeSpan.Zero)
                {
                    // Adds the overshoot, a negative value, to the next interval. If the interval
                    // reached -16 ms, the next one lasts 334 ms, which keeps the ticks in step
                    // with the total.
                    HatchIntervalTimeRemaining = HatchIntervalTime + HatchIntervalTimeRemaining;

                    // Raise the hatching event
                    if (Hatching != null)
                        Hatching(this, _currentHatchInterval++);
                }
            }
        }

        private void Player_IdlingStarted(object sender, EventArgs e)
        {
            EvaluateObjectiveStatus();
        }

        /// <summary>
        /// Called after hatching, when a player goes idle, and after an undo finishes. A destroyed
        /// egg returns early and keeps its Failed status.
        /// </summary>
        private void EvaluateObjectiveStatus()
        {
            if (IsDestroyed)
                return;

            // The first player that is adjacent, alive, not held by a grabber and not moving
            // completes the objective, but only once the egg has hatched. Otherwise the status
            // falls back to Incomplete.
            for (int i = 0; i < Level.Players.Count; i++)
            {
                Element player = Level.Players[i];

                if (DirectionXNAInterop.IsAdjacent(MapLocation, player.MapLocation)
                    && player.IsDestroyed == false
                    && IsHatched && player.Grabber == null
                    && player.IsMoving == false)
                {
                    ObjectiveStatus = World.Elements.ObjectiveStatus.Complete;
                    PlayerAttemptingToFinishLevel.Raise();
                    return;
                }
            }

            ObjectiveStatus = World.Elements.ObjectiveStatus.Incomplete;
        }

        /// <summary>
        /// CleanUp is the default reason, so a plain Destroy() call leaves the objective status
        /// untouched.
        /// </summary>
        public override void Destroy(DestroyReason destroyReason = DestroyReason.CleanUp)
        {
            base.Destroy(destroyReason);

            // Don't fail the objective if the reset completed succesfully
            if (destroyReason == DestroyReason.CleanUp)
                return;

            ObjectiveStatus = ObjectiveStatus.Failed;
            IsNested = false;
            ObjectiveFailedEventArgs.Raise(this, destroyReason);
        }

        #region UndoHandlers

        /// <summary>
        /// Each key added here must match the key read back in OnUndoing.
        /// </summary>
        protected override void OnUndoStateRequested()
        {
            UndoStateManager.AddUndoState<bool>(IsHatched, "IsHatched");
            UndoStateManager.AddUndoState<bool>(IsNested, "IsNested");
            UndoStateManager.AddUndoState<TimeSpan>(HatchTimeRemaining, "HatchTimeRemaining");
            UndoStateManager.AddUndoState<TimeSpan>(HatchIntervalTimeRemaining, "HatchIntervalTimeRemaining");
            UndoStateManager.AddUndoState<int>(_currentHatchInterval, "_currentHatchInterval");
            base.OnUndoStateRequested();
        }

        protected override void OnUndoing()
        {
            // IsHatched MUST always be set first because many of the checks need to know whether the egg has
            // hatched or not by the time they execute
            IsHatched = UndoStateManager.Undo<bool>("IsHatched");
            IsNested = UndoStateManager.Undo<bool>("IsNested");
            HatchTimeRemaining = UndoStateManager.Undo<TimeSpan>("HatchTimeRemaining");
            HatchIntervalTimeRemaining = UndoStateManager.Undo<TimeSpan>("HatchIntervalTimeRemaining");
            _currentHatchInterval = UndoStateManager.Undo<int>("_currentHatchInterval");

            // The push and pull flags are not stored. They are rebuilt from the restored IsNested,
            // mirroring what nesting set.
            IsPullable = IsPushable = !IsNested;

            base.OnUndoing();
        }

        #endregion

        #endregion // Overrides

        #region Private Methods

        /// <summary>
        /// Hooks only the players in Level.Players at this moment. Moving clears a pending
        /// completion, and idling re-evaluates it.
        /// </summary>
        private void LevelLoaded(LevelLoadedEventArgs e)
        {
            for (int i = 0; i < Level.Players.Count; i++)
            {
                Level.Players[i].MovingStarted += new EventHandler<ElementMovingStartedEventArgs>(Player_MovingStarted);
                Level.Players[i].IdlingStarted += new EventHandler(Player_IdlingStarted);
            }
        }

        /// <summary>
        /// Any player movement withdraws a completed status until the next evaluation.
        /// </summary>
        private void Player_MovingStarted(object sender, ElementMovingStartedEventArgs e)
        {
            ObjectiveStatus = World.Elements.ObjectiveStatus.Incomplete;
        }

        void UndoStateManager_UndoFinished(object sender, EventArgs e)
        {
            EvaluateObjectiveStatus();
        }

        /// <summary>
        /// Removes the handlers added in the constructor and in LevelLoaded. The null checks skip
        /// any of these that were never set up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                EventAggregator.Unsubscribe<LevelLoadedEventArgs>(LevelLoaded);

                if (Level != null)
                {
                    for (int i = 0; i < Level.Players.Count; i++)
                    {
                        Level.Players[i].MovingStarted -= Player_MovingStarted;
                        Level.Players[i].IdlingStarted -= Player_IdlingStarted;
                    }
                }

                if (UndoStateManager != null)
                {
                    UndoStateManager.UndoFinished -= UndoStateManager_UndoFinished;
                }
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
