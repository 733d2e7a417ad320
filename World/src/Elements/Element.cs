using System;
using System.Collections.ObjectModel;
using GalraLin;
using GalraLin.Maps;
using Microsoft.Xna.Framework;
using World.Elements.Events;
using World.Maps;
using World.Undo;
using World.Scripting;
using World.Rules.Allowances;

namespace World.Elements
{
    public abstract class Element : IDisposable
    {
        /// <summary>
        /// Shared by every element and overwritten on each Update, so handlers must not hold on to
        /// these instances after the call.
        /// </summary>
        private static UpdatingEventArgs _updatingEventArgs = new UpdatingEventArgs();
        private static DestroyedEventArgs _destroyEventArgs = new DestroyedEventArgs();

        private bool _hasUpdatedSinceInitialized = false;
        private Direction _facing;
        private Element _grabber;
        private bool _isIdle;
        private SurfaceStatus _surfaceStatus;
        /// <summary>
        /// Reused for every move of this element and refilled by Set, so handlers must copy
        /// anything they need later.
        /// </summary>
        private ElementMovingStartedEventArgs _movingStartedEventArgs = new ElementMovingStartedEventArgs();
        private ElementMovingFinishedEventArgs _movingFinishedEventArgs = new ElementMovingFinishedEventArgs();

        /// <summary>
        /// This is raised when the surface status of the tile changes, ie: flying to being on the floor.
        /// </summary>
        public event EventHandler SurfaceStatusChanged;

        /// <summary>
        /// Raised when this element has just started idling.
        /// Note: This event sometimes fires more than once per idle period.
        /// </summary>
        public event EventHandler IdlingStarted;

        /// <summary>
        /// Raised when this element starts moving.
        /// </summary>
        public event EventHandler<ElementMovingStartedEventArgs> MovingStarted;

        /// <summary>
        /// Raised when this element finishes moving.
        /// </summary>
        public event EventHandler<ElementMovingFinishedEventArgs> MovingFinished;

        /// <summary>
        /// Raised when this element's location is moved (ie: when it finishes moving).
        /// </summary>
        public event EventHandler<EventArgs> LocationMoved;

        /// <summary>
        /// Raised when this element is moved into another location within the same turn (sliding, as opposed to jumping/flying)
        /// </summary>
        public event EventHandler<EventArgs> Moved;

        /// <summary>
        /// Raised when this element is destroyed.
        /// </summary>
        public event EventHandler<DestroyedEventArgs> Destroyed;

        /// <summary>
        /// Occurs when a scripted event is broadcast by this element.
        /// </summary>
        public event EventHandler<ScriptedCommand> ScriptedCommandOccurred;

        /// <summary>
        /// Gets the map this element is in.
        /// </summary>
        public Level Level { get; private set; }

        /// <summary>
        /// Gets or sets the visual element this game element is associated with.
        /// </summary>
        public object VisualData { get; set; }

        /// <summary>
        /// Gets which type of element this is.
        /// </summary>
        public abstract GameObjectKind Category { get; }

        /// <summary>
        /// Gets whether or not actions performed with this element can be undone.
        /// </summary>
        public bool CanUndo => UndoStateManager != null;

        /// <summary>
        /// Gets or sets the amount of time it takes to move one tile.
        /// </summary>
        public virtual TimeSpan MoveTime { get; set; } = GlobalTimeSpans.NormalMoveTime;

        /// <summary>
        /// Gets the state manager used to undo actions taken with this element.
        /// </summary>
        protected UndoStateManager UndoStateManager { get; private set; }

        /// <summary>
        /// Gets if this element can ignore tiles with active elements that are trying to move.
        /// </summary>
        public virtual bool MovesQuietly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets if this element has some rules with which it can ignore various tile properties and active elements when checking for movement traversability.
        /// </summary>
        public virtual ReadOnlyCollection<ElementMovementAllowance> MovementAllowances
        {
            get
            {
                return ElementMovementAllowances.StandardAllowances;
            }
        }

        /// <summary>
        /// Gets the location of this element on the map.
        /// </summary>
        public Point MapLocation { get; private set; }

        /// <summary>
        /// Gets or sets the location this element is moving to.
        /// </summary>
        public Point MovingToMapLocation { get; private set; }

        /// <summary>
        /// Gets the time til movement is completed.
        /// </summary>
        public TimeSpan TimeTilMovementComplete { get; private set; } = TimeSpan.Zero;

        /// <summary>
        /// Gets the movement type of the last move.
        /// </summary>
        public MovementType LastMovementType { get; private set; } = MovementType.Nothing;

        /// <summary>
        /// Gets the current movement type of this element.
        /// </summary>
        public MovementType CurrentMovementType { get; private set; }

        /// <summary>
        /// Gets the current percentage of the movement progress.
        /// </summary>
        public Vector2 CurrentMovementRatio { get; private set; }

        /// <summary>
        /// Occurs when this element's facing has changed.
        /// </summary>
        public event EventHandler FacingChanged;

        /// <summary>
        /// Gets or sets the direction this element is facing.
        /// </summary>
        public Direction Facing
        {
            get { return _facing; }
            set
            {
                if (_facing != value)
                {
                    _facing = value;
                    FacingChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the direction this element is currently moving.
        /// </summary>
        public Direction DirectionMoving { get; protected set; }

        /// <summary>
        /// Gets or sets the element this element is being led by.
        /// </summary>
        public Element Grabber
        {
            get { return _grabber; }
            set
            {
                if (_grabber != value)
                {
                    _grabber = value;
                    OnGrabberChanged();
                }
            }
        }

        /// <summary>
        /// Gets if this element is moving right now.
        /// </summary>
        public bool IsMoving
        {
            get { return DirectionMoving != Direction.None; }
        }

        /// <summary>
        /// Gets or sets if this element is physically doing something right now.
        /// </summary>
        public bool IsIdle
        {
            get { return _isIdle; }
            // OnIdle runs only on the change from not idle to idle.
            set
            {
                if (_isIdle != value)
                {
                    _isIdle = value;
                    if (value)
                    {
                        OnIdle();
                    }
                }
            }
        }

        /// <summary>
        /// Gets if this element is destroyed.
        /// </summary>
        public bool IsDestroyed { get; private set; }

        /// <summary>
        /// Gets or sets if this element can be pushed.
        /// </summary>
        public bool IsPushable { get; set; }

        /// <summary>
        /// Gets if this element can be grabbed and pulled.
        /// </summary>
        public bool IsPullable { get; protected set; }

        /// <summary>
        /// Gets if this element, when positioned above another one, avoids revealing the element below it.
        /// </summary>
        public bool BlocksSight { get; protected set; }

        /// <summary>
        /// Gets if this element cannot be passed through.
        /// </summary>
        public bool BlocksMovement { get; protected set; }

        /// <summary>
        /// Gets if this element stops liquids.
        /// </summary>
        public bool BlocksLiquid { get; protected set; }

        /// <summary>
        /// Gets if this element can catch fire.
        /// </summary>
        public bool IsFlammable { get; protected set; } = true;

        /// <summary>
        /// Gets if this element is floating off the ground.
        /// </summary>
        public SurfaceStatus SurfaceStatus
        {
            get
            {
                return _surfaceStatus;
            }
            set
            {
                if (_surfaceStatus != value)
                {
                    _surfaceStatus = value;
                    SurfaceStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The undo manager is created before OnInitialized runs, so CanUndo is already accurate
        /// inside overrides. OnInitialized is virtual and called from this constructor, so a
        /// derived override runs before the derived constructor body and must not depend on fields
        /// that body sets. Level is still null at this point.
        /// </summary>
        public Element(bool canUndo)
        {
            if (canUndo)
            {
                UndoStateManager = new UndoStateManager();
                UndoStateManager.UndoStateAddRequested += UndoStateManager_UndoStateAddRequested;
                UndoStateManager.Undoing += UndoStateManager_Undoing;
            }
            CurrentMovementRatio = Vector2.Zero;
            OnInitialized();
        }

        /// <summary>
        /// While moving, the rectangle spans both the origin and destination tiles. Otherwise it is
        /// the single tile at MapLocation.
        /// </summary>
        public Rectangle GetPositionAsRectangle()
        {
            if (IsMoving)
                return DirectionXNAInterop.RectangleFromPoints(MapLocation, MovingToMapLocation);
            return new Rectangle(MapLocation, new Point(1, 1));
        }

        /// <summary>
        /// This must be called before any method that uses Level, such as SetFromMarker,
        /// SetFromNothing or movement.
        /// </summary>
        public void RegisterLevel(Level level)
        {
            Level = level;
            OnLevelRegistered();
        }

        protected virtual void OnLevelRegistered()
        {

        }

        /// <summary>
        /// Unregisters only from the MapLocation tile, which is the default point if the element
        /// was never placed.
        /// </summary>
        public void SetFromNothing(Point mapLocation)
        {
            Level[MapLocation].UnregisterElement(this, false);
            MapLocation = MovingToMapLocation = mapLocation;
            Level[MapLocation].RegisterElement(this, false);
        }

        public void SetFromMarker(ElementMarker marker)
        {
            DirectionMoving = Direction.None;
            CurrentMovementRatio = Vector2.Zero;
            MovingToMapLocation = MapLocation = new Point(marker.X, marker.Y);
            Level.GetTile(MapLocation).RegisterElement(this, false);
            // Facing is applied after tile registration, so FacingChanged handlers see the element
            // on its tile.
            Facing = marker.Facing;
            OnSetFromMarker(marker);
        }

        protected virtual void OnIdle()
        {
            IdlingStarted?.Invoke(this, EventArgs.Empty);
        }
        protected virtual void OnGrabberChanged()
        {

        }
        protected virtual void OnSetFromMarker(ElementMarker marker)
        {

        }

        /// <summary>
        /// Gets if step one tile away from current on is dangerous.
        /// </summary>
        /// <param name="direction">The direction of the tile away to look.</param>
        /// <returns>Whether or not there is danger.</returns>
        public bool CheckDanger(Direction direction)
        {
            // Measured from MapLocation, so during a move this looks one tile away from the
            // origin, not from the destination.
            var desiredLocation = MapLocation + DirectionXNAInterop.PointFromDirection(direction);
            return CheckDanger(Level[desiredLocation]);
        }
        /// <summary>
        /// Gets if this tile will fail being stepped on because there is danger in there.
        /// </summary>
        /// <param name="tile">The tile to check for danger.</param>
        public virtual bool CheckDanger(Tile tile)
        {
            return false;
        }

        /// <summary>
        /// Called when this element started moving from one tile to another.
        /// </summary>
        /// <param name="movingStartedEventArgs">The event info about path taken.</param>
        protected virtual void OnMovingStarted(ElementMovingStartedEventArgs movingStartedEventArgs)
        {
            // The element is registered on the destination tile while it is still on the origin
            // tile, so during the move it occupies both tiles and blocks either one.
            CurrentMovementType = movingStartedEventArgs.MovementType;
            // intentionally make this element exist in both places it's moving from and to
            movingStartedEventArgs.MovingToTile.RegisterElement(this, this.MovesQuietly);

            // do in event handlers
            MovingStarted?.Invoke(this, movingStartedEventArgs);
            // This is set after the MovingStarted handlers run, so those handlers still see the
            // previous idle value.
            IsIdle = false;
        }

        /// <summary>
        /// Called when this element has finished moving to its final tile.
        /// </summary>
        /// <param name="movingFinishedEventArgs">The event info about the path taken.</param>
        protected virtual void OnMovingFinished(ElementMovingFinishedEventArgs movingFinishedEventArgs)
        {
            // The origin registration made in OnMovingStarted is dropped here, so the element now
            // sits only on the destination tile.
            movingFinishedEventArgs.MovedFromTile.UnregisterElement(this, this.MovesQuietly);
            movingFinishedEventArgs.MovedToTile.UpdateTileStates(MovesQuietly);
            Moved?.Invoke(this, EventArgs.Empty);
            MovingFinished?.Invoke(this, movingFinishedEventArgs);
            // do in event handlers
            if (!this.MovesQuietly)
            {
                movingFinishedEventArgs.MovedToTile.ElementFinishedMovingToTile(this);
                movingFinishedEventArgs.MovedFromTile.ElementFinishedMovingToTile(this);
            }

            // Sliding goes through Push, so only pushable, non-destroyed elements slide. A
            // pullable element that has a grabber never slides, because the null grabber does not
            // match it. Push also clears Grabber on an element that is not pullable. Each slide
            // step starts a new move with the full MoveTime.
            Tile toTile = Level.GetTile(MapLocation);
            if (toTile.TileProperties.IsSlippery && CanMove(movingFinishedEventArgs.DirectionMovedFrom, null, null))
            {
                Push(movingFinishedEventArgs.DirectionMovedFrom, this, null);
            }

            // The next update with no move in progress sets IsIdle back to true, which is why
            // IdlingStarted can fire again within one idle period.
            IsIdle = false;
        }

        /// <summary>
        /// Called when another update cycle has been called for this element.
        /// </summary>
        /// <param name="eventArgs">The information about the update call.</param>
        protected virtual void OnUpdating(UpdatingEventArgs eventArgs)
        {
            // Time left over when a move finishes is not carried into a following move.
            if (IsMoving)
            {
                TimeTilMovementComplete -= eventArgs.GameTime.ElapsedGameTime;

                // The ratio is computed before FinishMove. An overshoot past 1 lasts only until
                // FinishMove resets the ratio to zero.
                FindMovementRatio();

                if (TimeTilMovementComplete <= TimeSpan.Zero)
                    FinishMove();
            }
            else
            {
                IsIdle = true;
            }
        }

        /// <summary>
        /// Tells this element to be grabbed by another one.
        /// </summary>
        /// <param name="grabber">The element that will start leading this one if it is possible.</param>
        /// <returns>Whether or not this was grabbed.</returns>
        public bool Grab(Element grabber)
        {
            // Returns true when the same grabber grabs again. Any other grabber is refused while
            // one is already set.
            if (Grabber == null || grabber == Grabber)
            {
                Grabber = grabber;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets whether or not this element could move in a particular direction ignoring the state of the level, and only considering this element.
        /// </summary>
        /// <param name="direction">The direction to check for movement.</param>
        /// <param name="desiredLocation">The desired level the element wants to move to.</param>
        /// <param name="pusher">The person who is attempting to push this element.</param>
        /// <param name="grabber">The person who is attempting to lead this element.</param>
        /// <param name="movementType">The type of movement being performed.</param>
        /// <returns>Whether or not this element can move here.</returns>
        public bool CouldMove(Direction direction, Point desiredLocation, Element pusher, Element grabber, MovementType movementType = MovementType.Voluntary)
        {
            // A pullable element that already has a grabber can be moved only on that grabber's
            // behalf.
            if (IsPullable && Grabber != null && Grabber != grabber)
                return false; // can only get pulled by grabber

            // The danger check looks one tile from MapLocation, not at desiredLocation.
            if (movementType == MovementType.Jump)
                if (CheckDanger(direction))
                    return false; // unable to jump assuming there is danger

            // This check has to come before the Tiles indexing below, which relies on
            // desiredLocation being in range.
            if (!Level.IsPlayableLocation(desiredLocation))
                return false; // there is a wall

            Tile toTile = Level.Tiles[desiredLocation.X, desiredLocation.Y];

            // Elements on the tile are examined only when the tile's flag says movement is
            // blocked. When the flag is not set, no element can block.
            if (toTile.TileProperties.IsMovementBlocked)
                for (int i = 0; i < toTile.Elements.Count; i++)
                {
                    Element e = toTile.Elements[i];
                    // A moving element is registered on both of its tiles, so it can meet itself
                    // here.
                    if (e != this) // don't be blocked by yourself... this does happen
                    {
                        if (e.BlocksMovement)
                        {
                            // doesn't block if this override says it doesn't block
                            bool atLeastOneAllowance = false;
                            // One passing allowance is enough to get past this blocking element,
                            // but every blocking element on the tile is checked separately.
                            for (int j = 0; j < MovementAllowances.Count; j++)
                            {
                                if (MovementAllowances[j](this, e, direction, movementType))
                                {
                                    atLeastOneAllowance = true;
                                    break;
                                }
                            }

                            if (!atLeastOneAllowance)
                                return false; // something of this kind exists and this element doesn't pass the allowance check, so this element can't move there.
                        }
                    }
                }

            return true; // didn't find anything?
        }

        /// <summary>
        /// Gets whether or not this element can move in a particular direction.
        /// </summary>
        /// <param name="direction">The direction.</param>
        /// <param name="pusher">The pushing elements.</param>
        /// <param name="grabber">The grabber.</param>
        /// <param name="movementType">The movement type.</param>
        public virtual bool CanMove(Direction direction, Element pusher, Element grabber, MovementType movementType = MovementType.Voluntary)
        {
            // A move in progress must finish before another can start, which also stops a second
            // Push in the middle of a move.
            if (IsMoving)
                return false; // already moving

            Point toLocation = MapLocation + DirectionXNAInterop.PointFromDirection(direction);
            return CouldMove(direction, toLocation, pusher, grabber, movementType);
        }

        /// <summary>
        /// Gets the direction in which this element was pushed.
        /// </summary>
        /// <param name="direction">The direction to push this element in.</param>
        /// <param name="pushingElement">The element attempting to push this element.</param>
        /// <param name="grabber">The element pulling or pushing this element.</param>
        public virtual Direction Push(Direction direction, Element pushingElement, Element grabber)
        {
            if (!IsPushable || IsDestroyed)
                return Direction.None; // you can't beat this one!

            if (IsPullable && Grabber != null && Grabber != grabber)
                return Direction.None; // can only get pulled by grabber

            if (IsMoving || !IsPushable)
                return Direction.None; // don't let things that aren't pushable push things

            Point toLocation = MapLocation + DirectionXNAInterop.PointFromDirection(direction);
            if (!Level.IsPlayableLocation(toLocation))
                return Direction.None; // can't escape the level!

            if (!CanMove(direction, pushingElement, grabber))
                return Direction.None;

            // This replaces Grabber with the argument, which may be null. For a pullable element
            // that already has a grabber, the earlier check ensures the value stays the same.
            Grabber = grabber;
            Move(direction, MovementType.Voluntary);

            return direction;
        }

        /// <summary>
        /// Only the current grabber can release the element. A null argument while no grabber is
        /// set does nothing.
        /// </summary>
        public void Release(Element grabber)
        {
            if (Grabber != null && Grabber == grabber)
            {
                Grabber = null;
                // Refreshes the tile state, because releasing can change what the tile does to
                // this element.
                Level[MapLocation].UpdateTileStates(false); // if we were falling, we stop now because of being released.
            }
        }

        /// <summary>
        /// Updates this element.
        /// </summary>
        /// <param name="gameTime">The time that has passed in the game.</param>
        public void Update(GameTime gameTime)
        {
            // A destroyed element skips movement and idle processing, but OnFirstUpdate still runs
            // once.
            if (!IsDestroyed)
            {
                _updatingEventArgs.GameTime = gameTime;
                _updatingEventArgs.IsIdle = IsIdle;
                OnUpdating(_updatingEventArgs);
            }

            // this check cascades down into movingstarted, movingfinished, and onidle stuff.
            if (!_hasUpdatedSinceInitialized)
            {
                // This runs after OnUpdating in the same frame. Recycle clears the flag, so it
                // runs again after reuse.
                OnFirstUpdate();
                _hasUpdatedSinceInitialized = true;
            }
        }

        /// <summary>
        /// Should be overridden when you want to do something once the update loop REALLY starts for the first time.
        /// This also has to be a load response so that it will cascade into movingstarted, movingfinished, and onidle
        /// </summary>
        protected virtual void OnFirstUpdate()
        {
        }

        /// <summary>
        /// Tells this element to start moving in the desired direction.
        /// </summary>
        /// <param name="direction">The direction in which to move.</param>
        /// <param name="movementType">The type of movement to perform.</param>
        public virtual void Move(Direction direction, MovementType movementType)
        {
            DirectionMoving = direction;
            MovingToMapLocation = MapLocation + DirectionXNAInterop.PointFromDirection(DirectionMoving);
            TimeTilMovementComplete = MoveTime;
            LastMovementType = movementType;

            Tile movingTo = Level.GetTile(MovingToMapLocation);
            Tile movingFrom = Level.GetTile(MapLocation);

            _movingStartedEventArgs.Set(this, DirectionMoving, movingTo, movingFrom, movementType);

            OnMovingStarted(_movingStartedEventArgs);
        }

        /// <summary>
        /// The event args are filled in before MapLocation changes, so the "moved from" tile is the
        /// origin. Movement state is cleared before OnMovingFinished, so IsMoving is false there
        /// and the slide check in CanMove can pass.
        /// </summary>
        private void FinishMove()
        {
            Tile movedTo = Level.GetTile(MovingToMapLocation);
            Tile movedFrom = Level.GetTile(MapLocation);

            _movingFinishedEventArgs.Set(this, DirectionMoving, movedTo, movedFrom);

            DirectionMoving = Direction.None;
            CurrentMovementRatio = Vector2.Zero;
            TimeTilMovementComplete = TimeSpan.Zero;
            MapLocation = MovingToMapLocation;

            OnMovingFinished(_movingFinishedEventArgs);
        }

        /// <summary>
        /// Destroys this element.
        /// </summary>
        public virtual void Destroy(DestroyReason destroyReason = DestroyReason.CleanUp)
        {
            if (IsDestroyed == false)
            {
                IsDestroyed = true;
                Release(Grabber);
                BlocksMovement = false;
                BlocksSight = false;
                IsPullable = false;
                IsPushable = false;

                // GetTile may return null, and those cases are skipped. When the element is
                // stationary, from and to are the same tile.
                Tile from = Level.GetTile(MapLocation);
                Tile to = Level.GetTile(MovingToMapLocation);

                // Both tiles are unregistered before either one updates its state, so neither
                // update still sees this element.
                if (from != null)
                    from.UnregisterElement(this, false);

                if (to != null)
                    to.UnregisterElement(this, false);

                if (from != null)
                    from.UpdateTileStates(false);

                if (to != null)
                    to.UpdateTileStates(false);

                // These args are one static instance shared by all elements and overwritten on
                // every destroy, so handlers must not keep them.
                _destroyEventArgs.DestroyedElement = this;
                _destroyEventArgs.Reason = destroyReason;
                Destroyed?.Invoke(this, _destroyEventArgs);
            }
        }

        /// <summary>
        /// Resets state but does not register the element on any tile. The caller must do that.
        /// </summary>
        public void Recycle()
        {
            OnInitialized();
        }

        protected virtual void OnInitialized()
        {
            _hasUpdatedSinceInitialized = false;
            IsDestroyed = false;
            SurfaceStatus = SurfaceStatus.Landed;
            CurrentMovementRatio = Vector2.Zero;
            DirectionMoving = Direction.None;
            TimeTilMovementComplete = TimeSpan.Zero;
            BlocksSight = true;
            BlocksMovement = true;
            // No grabber is set yet when called from the constructor, so OnGrabberChanged does not
            // fire there.
            Grabber = null;
        }

        /// <summary>
        /// Returns true only when the element ends up registered on its new tiles. UndoSnapShot
        /// only sets the fields and never touches tiles. A destroyed element is removed from its
        /// old tiles and LocationMoved is raised, but it is not registered again and Moved is not
        /// raised.
        /// </summary>
        public bool MoveLocation(Point newMapLocation, Point newMovingToMapLocation, MovementType movementType)
        {
            if (newMapLocation == MapLocation && newMovingToMapLocation == MovingToMapLocation)
                return false;

            if (movementType == MovementType.UndoSnapShot)
            {
                MapLocation = newMapLocation;
                MovingToMapLocation = newMovingToMapLocation;
                return false;
            }
            Level.GetTile(MapLocation).UnregisterElement(this, false);
            // While stationary both points are the same tile, so it is unregistered only once.
            if (MovingToMapLocation != MapLocation)
                Level.GetTile(MovingToMapLocation).UnregisterElement(this, false);

            MapLocation = newMapLocation;
            MovingToMapLocation = newMovingToMapLocation;
            LocationMoved?.Invoke(this, EventArgs.Empty);

            if (IsDestroyed)
                return false;

            Level.GetTile(MapLocation).RegisterElement(this, false);
            if (MapLocation != MovingToMapLocation)
                Level.GetTile(MovingToMapLocation).RegisterElement(this, false);
            Moved?.Invoke(this, EventArgs.Empty);

            return true;
        }

        public void BroadcastCommand(ScriptedCommand e)
        {
            ScriptedCommandOccurred?.Invoke(this, e);
        }

        /// <summary>
        /// The ratio is the fraction of MoveTime already elapsed. With MoveTime at 200 ms and 50 ms
        /// remaining it is 150/200 = 0.75 along DirectionMoving. MoveTime must be non-zero, because
        /// zero ticks make this float division yield NaN or infinity.
        /// </summary>
        private void FindMovementRatio()
        {
            CurrentMovementRatio = DirectionXNAInterop.VectorFromDirection((float)(MoveTime.Ticks - TimeTilMovementComplete.Ticks) / MoveTime.Ticks, DirectionMoving);
        }

        private void UndoStateManager_UndoStateAddRequested(object sender, EventArgs e)
        {
            OnUndoStateRequested();
        }

        private void UndoStateManager_Undoing(object sender, EventArgs e)
        {
            OnUndoing();
        }

        /// <summary>
        /// The destroyed state is restored first because Recycle resets movement fields; the
        /// restored Facing, DirectionMoving and timing values below then overwrite those defaults.
        /// When the element comes back to life, Recycle does not put it on any tile, so it has to
        /// be registered again afterwards.
        /// </summary>
        protected virtual void OnUndoing()
        {
            bool wasDestroyed = false;
            bool newDestroyedState = UndoStateManager.Undo<bool>(nameof(IsDestroyed));
            if (IsDestroyed != newDestroyedState)
            {
                if (newDestroyedState)
                {
                    Destroy(DestroyReason.Undone);
                }
                else
                {
                    Recycle();
                    wasDestroyed = true;
                }
            }

            Facing = UndoStateManager.Undo<Direction>(nameof(Facing));
            DirectionMoving = UndoStateManager.Undo<Direction>(nameof(DirectionMoving));
            TimeTilMovementComplete = UndoStateManager.Undo<TimeSpan>(nameof(TimeTilMovementComplete));
            FindMovementRatio();

            Point newMapLocation = UndoStateManager.Undo<Point>(nameof(MapLocation));
            Point newMovingToMapLocation = UndoStateManager.Undo<Point>(nameof(MovingToMapLocation));
            var movedLocation = MoveLocation(newMapLocation, newMovingToMapLocation, MovementType.Utility);
            // MoveLocation returned false, so it registered nothing, for example when the restored
            // location equals the current one. A revived element would otherwise stay off its
            // tiles.
            if (wasDestroyed && !movedLocation)
            {
                Level[MapLocation].RegisterElement(this, false);
                if (MapLocation != MovingToMapLocation)
                    Level[MovingToMapLocation].RegisterElement(this, false);
            }

        }

        /// <summary>
        /// Each value is stored under its member name, and OnUndoing reads back the same names. An
        /// override that records more state should call this base method and restore its values
        /// under matching names in OnUndoing.
        /// </summary>
        protected virtual void OnUndoStateRequested()
        {
            UndoStateManager.AddUndoState<bool>(IsDestroyed, nameof(IsDestroyed));
            UndoStateManager.AddUndoState<Direction>(Facing, nameof(Facing));
            UndoStateManager.AddUndoState<Direction>(DirectionMoving, nameof(DirectionMoving));
            UndoStateManager.AddUndoState<TimeSpan>(TimeTilMovementComplete, nameof(TimeTilMovementComplete));
            UndoStateManager.AddUndoState<Point>(MapLocation, nameof(MapLocation));
            UndoStateManager.AddUndoState<Point>(MovingToMapLocation, nameof(MovingToMapLocation));
        }

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Handlers are detached before the manager is disposed. Afterwards CanUndo is false and
        /// Level is null, so level-dependent methods cannot be used. Tile registrations are left as
        /// they are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Level = null;
                if (UndoStateManager != null)
                {
                    UndoStateManager.UndoStateAddRequested -= UndoStateManager_UndoStateAddRequested;
                    UndoStateManager.Undoing -= UndoStateManager_Undoing;
                    UndoStateManager.Dispose();
                    UndoStateManager = null;
                }
            }
        }
        #endregion

    }
}
