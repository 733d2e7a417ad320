using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using GalraLin;
using GalraLin.Events;
using World.Elements.Events;
using World.Rules.Allowances;
using World.Undo;

namespace World.Elements.Player
{
    /// <summary>
    /// The player character: it handles input moves, swimming state, being pushed, eating food and
    /// creating undo steps.
    /// </summary>
    public class Veltatia : Element
    {
        #region Private Fields

        /// <summary>
        /// Shared by every Veltatia and built once in the static constructor.
        /// </summary>
        private static ReadOnlyCollection<ElementMovementAllowance> _playerMovementAllowances;

        private event EventHandler WaterPenaltyFinished;
        private event EventHandler<Element> Swallowed;

        /// <summary>
        /// Set when a move ends and read at the end of the update cycle; this two-step flag delays
        /// the undo step until the move is fully settled.
        /// </summary>
        private bool _tryMakeUndoStep;

        #endregion

        #region Public Static Fields

        /// <summary>
        /// 1000 ms here, but OnMovingFinished sets the penalty to 800 ms directly and does not use
        /// this value.
        /// </summary>
        public static TimeSpan WaterPenaltyTime { get; } = new TimeSpan(0, 0, 0, 0, 1000);

        #endregion

        #region Public Fields

        public bool IsBeingPushed { get; private set; }

        public override GameObjectKind Category
        {
            get { return GameObjectKind.Veltatia; }
        }

        public override ReadOnlyCollection<ElementMovementAllowance> MovementAllowances
        {
            get { return _playerMovementAllowances; }
        }

        public TimeSpan WaterPenaltyTimeRemaining { get; private set; }

        public PlayerController PlayerController { get; private set; }

        public PreferredCharacter Character { get; private set; }

        #endregion

        #region Static Constructor

        /// <summary>
        /// Veltatia gets the standard allowances plus Push and Eat.
        /// </summary>
        static Veltatia()
        {
            List<ElementMovementAllowance> allowances = new List<ElementMovementAllowance>();

            allowances.AddRange(ElementMovementAllowances.StandardAllowances);
            allowances.Add(new ElementMovementAllowance(ElementMovementAllowances.Push));
            allowances.Add(new ElementMovementAllowance(ElementMovementAllowances.Eat));

            _playerMovementAllowances = new ReadOnlyCollection<ElementMovementAllowance>(allowances);
        }

        #endregion

        #region Public Constructors

        public Veltatia(PlayerController playerController, PreferredCharacter preferredCharacter)
            : base(true)
        {
            this.PlayerController = playerController;
            Character = preferredCharacter;

            EventAggregator.Subscribe<UpdateCycleCompletedEventArgs>(ElementUpdateCycleCompleted);
            EventAggregator.Subscribe<LevelCompletedEventArgs>(OnLevelCompleted);
            EventAggregator.Subscribe<CharacterSwitchedEventArgs>(OnCharacterSwitched);
        }

        #endregion

        #region Private Methods

        private void OnCharacterSwitched(CharacterSwitchedEventArgs e)
        {
            // If the player switches characters while this one is in a normal move, the next move
            // is held back until this move ends.
            if (e.Character != Character && IsMoving && CurrentMovementType == MovementType.Voluntary)
            {
                PlayerController.CooldownToNextMove = TimeTilMovementComplete;
            }
        }

        private void OnLevelCompleted(LevelCompletedEventArgs e)
        {
            // Prevent look sway while dancing!
            IsBeingPushed = false;
        }

        #endregion

        public event EventHandler MoveAttemptFailed;

        protected override void OnUndoStateRequested()
        {
            // The keys must match those in OnUndoing exactly; they are looked up by string.
            UndoStateManager.AddUndoState<SurfaceStatus>(SurfaceStatus, "SurfaceStatus");
            UndoStateManager.AddUndoState<bool>(IsPullable, "IsPullable");
            UndoStateManager.AddUndoState<bool>(IsPushable, "IsPushable");
            UndoStateManager.AddUndoState<bool>(BlocksSight, "BlocksSight");

            base.OnUndoStateRequested();
        }

        protected override void OnUndoing()
        {
            // The base class is undone first, so IsDestroyed is already restored when it decides
            // below whether input is enabled.
            base.OnUndoing();
            SurfaceStatus = UndoStateManager.Undo<SurfaceStatus>("SurfaceStatus");
            IsPullable = UndoStateManager.Undo<bool>("IsPullable");
            IsPushable = UndoStateManager.Undo<bool>("IsPushable");
            BlocksSight = UndoStateManager.Undo<bool>("BlocksSight");
            PlayerController.IsInputEnabled = !IsDestroyed;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            Facing = Direction.North;

            IsPushable = true;
            IsPullable = true;
            BlocksMovement = true;
            BlocksSight = true;
        }

        protected override void OnGrabberChanged()
        {
            // A grabbed player was moved by something else, so that move must not create an undo
            // step.
            if (Grabber != null)
            {
                _tryMakeUndoStep = false;
            }
        }

        protected override void OnSetFromMarker(GalraLin.Maps.ElementMarker marker)
        {
            base.OnSetFromMarker(marker);
            Facing = Direction.North;
            // Loading from a marker starts a new level, so undo history from before it is cleared.
            World.Undo.UndoMachine.Reset();
        }

        protected override void OnFirstUpdate()
        {
            // At the risk of making this look worse, I have to put this here for situations where the player begins
            // the level accompanied, but falls off. We need an undo state ready to be loaded if that happens
            World.Undo.UndoMachine.TryCreateFirstUndoStep();
        }

        protected override void OnMovingStarted(ElementMovingStartedEventArgs movingStartedEventArgs)
        {
            // Any forced-moved (i.e., accompanied) will not have a UndoMachine step created when it is done
            if (movingStartedEventArgs.MovementType != GalraLin.MovementType.Voluntary)
            {
                _tryMakeUndoStep = false;
            }

            // Moving out of liquid begins surfacing; the player can be pushed and pulled again and
            // blocks sight once more.
            if (SurfaceStatus == SurfaceStatus.Submerged && !movingStartedEventArgs.MovingToTile.TileProperties.IsLiquid)
            {
                SurfaceStatus = SurfaceStatus.Landing;
                IsPullable = true;
                IsPushable = true;
                BlocksSight = true;
            }
            else if (SurfaceStatus == SurfaceStatus.Landed && movingStartedEventArgs.MovingToTile.TileProperties.IsLiquid)
            {
                SurfaceStatus = SurfaceStatus.Submerging;
            }

            // The destination tile is told about the push before the base handler runs.
            Level.GetTile(MovingToMapLocation)?.Push(this, movingStartedEventArgs.DirectionMoving);
            base.OnMovingStarted(movingStartedEventArgs);

            // Food starts its eating animation as soon as the move begins; it is actually eaten
            // only when the move finishes.
            foreach (Food food in movingStartedEventArgs.MovingToTile.Elements.OfType<Food>())
            {
                food.BeginEat();
            }
        }

        protected override void OnMovingFinished(ElementMovingFinishedEventArgs movingFinishedEventArgs)
        {
            // The reason I put this here and not in OnMovingStarted, even though it's a signal that movement
            // has started is that I don't want to make the undostate until the player successfully reaches their next tile.
            _tryMakeUndoStep = true;

            if (movingFinishedEventArgs.MovedToTile.TileProperties.IsLiquid)
            {
                SurfaceStatus = SurfaceStatus.Submerged;

                // In effect, the player must be clear of liquid before they can be pushed or pulled.
                IsPullable = false;
                IsPushable = false;
                BlocksSight = false;
            } 
            else if (movingFinishedEventArgs.MovedToTile.TileProperties.IsLiquid == false)
            {
                SurfaceStatus = SurfaceStatus.Landed;
                IsPullable = true;
                IsPushable = true;
                BlocksSight = true;
            }

            // Liquid on a Lava flow tile has no support, so the player is destroyed; CheckDanger
            // uses the same test.
            if (movingFinishedEventArgs.MovedToTile.FlowType == GalraLin.Flows.FlowType.Lava && movingFinishedEventArgs.MovedToTile.TileProperties.IsLiquid)
            {
                Destroy(DestroyReason.Liquid);
            }

            // The penalty applies only when entering liquid from dry land, so swimming from one
            // liquid tile to the next carries no penalty.
            if (movingFinishedEventArgs.MovedFromTile.TileProperties.IsLiquid == false && SurfaceStatus == SurfaceStatus.Submerged)
            {
                WaterPenaltyTimeRemaining = new TimeSpan(0, 0, 0, 0, 800);
            }

            base.OnMovingFinished(movingFinishedEventArgs);

            // If we did stepped on food, it needs to do the appropriate thing!
            Food food = movingFinishedEventArgs.MovedToTile.Elements.OfType<Food>().FirstOrDefault();
            // Only the first food on the tile is eaten each time the player arrives.
            if (food != null)
            {
                food.Eat();

                if (Swallowed != null)
                    Swallowed(this, food);
            }
        }

        #region Push/Pull

        public override Direction Push(Direction direction, Element pushingElement, Element grabber)
        {
            // A player who is already moving, or who is in liquid, refuses the push and returns
            // Direction.None.
            if (IsPushable == false || IsMoving)
            {
                return Direction.None;
            }
            else
            {
                IsBeingPushed = true;
                return base.Push(direction, pushingElement, grabber);
            }
        }

        #endregion

        /// <summary>
        /// The two danger tests here match the ones that destroy the player or spring a trap.
        /// </summary>
        public override bool CheckDanger(World.Maps.Tile tile)
        {
            // Check for no supports (water)
            if (tile.FlowType == GalraLin.Flows.FlowType.Lava && tile.TileProperties.IsLiquid)
            {
                return true;
            }

            // Check for snap traps
            for (int i = 0; i < tile.Elements.Count; i++)
            {
                Enemies.SnapTrap snapTrap = tile.Elements[i] as Enemies.SnapTrap;
                // Traps that are asleep or have already snapped are not a danger.
                if (snapTrap != null
                    && !snapTrap.IsSleeping
                    && !snapTrap.IsSnapped)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnUpdating(World.Elements.Events.UpdatingEventArgs e)
        {
            // Continue handling movement
            base.OnUpdating(e);

            // Check water penalty time
            if (WaterPenaltyTimeRemaining > TimeSpan.Zero)
            {
                WaterPenaltyTimeRemaining -= e.GameTime.ElapsedGameTime;
                if (WaterPenaltyTimeRemaining < TimeSpan.Zero)
                {
                    WaterPenaltyTimeRemaining = TimeSpan.Zero;
                    if (WaterPenaltyFinished != null)
                        WaterPenaltyFinished(this, EventArgs.Empty);
                }
            }
        }

        public override void Destroy(DestroyReason destroyReason = DestroyReason.CleanUp)
        {
            base.Destroy(destroyReason);
            // Clearing the flag after Destroy stops the final move from creating an undo step.
            _tryMakeUndoStep = false;

            PlayerController.IsInputEnabled = false;

            PlayerDestroyedEventArgs.Raise(this, destroyReason);
        }

        public void ForceUnsubmerge()
        {
            SurfaceStatus = SurfaceStatus.Landed;
        }

        private void ElementUpdateCycleCompleted(UpdateCycleCompletedEventArgs e)
        {
            // This must be done before checking if we can take another turn because we don't want an undoState
            // before the last movement took place
            if (_tryMakeUndoStep)
            {
                // The flag is cleared first so one finished move makes at most one undo step.
                _tryMakeUndoStep = false;
                
                // Avoid making torpid undo steps
                if (Level.ObjectivesStatus == ObjectiveStatus.Incomplete
                    && MapLocation != UndoStateManager.Peek<Point>("MapLocation"))
                {
                    UndoMachine.CreateUndoStep();
                }
            }

            // Torpid moves cannot be followed by player input.
            if (IsMoving == false && LastMovementType != GalraLin.MovementType.Torpid)
            {
                if (WaterPenaltyTimeRemaining > TimeSpan.Zero)
                    return;

                Direction direction = PlayerController.NextMove(Character);

                // Player did not request a move, wait until next cycle
                if (direction == Direction.None)
                    return;

                Facing = direction;
                Point playerMovementPoint = MapLocation + DirectionXNAInterop.PointFromDirection(direction);
                // The result is thrown away; only the call itself happens.
                Level.GetElementsFromLocation(playerMovementPoint);

                if (CanMove(direction, this, null, MovementType.Voluntary))
                {
                    // The last undo step is kept before a new player move starts.
                    UndoMachine.PreserveLastUndoStep();
                    IsBeingPushed = false;
                    Move(direction, MovementType.Voluntary);
                }
                else
                {
                    // Inform the controller that we couldn't move
                    if (MoveAttemptFailed != null)
                    {
                        MoveAttemptFailed(this, EventArgs.Empty);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the update-cycle subscription is removed, and only while Level is set; the
            // level-completed and character-switched subscriptions stay in place.
            if (Level != null)
            {
                // Cannot unsubscribe in destructor because object no longer exists at that point
                EventAggregator.Unsubscribe<UpdateCycleCompletedEventArgs>(ElementUpdateCycleCompleted);
            }

            base.Dispose(disposing);
        }
    }
}
