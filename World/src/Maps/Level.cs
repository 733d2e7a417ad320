/*
 * Builds and runs one playable map: the constructor lays out a grid of tiles, creates an element
 * for each marker in the level definition, sorts the elements by kind, and then reapplies marker
 * state and flows. Each frame, Update advances every element and counts down the loss timer, which
 * triggers an undo when it runs out. Objective, power-source, destruction and undo events from the
 * elements and the undo manager feed shared state such as the alarm flag, the completion flag and
 * that countdown. Recycle resets this state and reinitializes from the same markers, and Dispose
 * detaches the handlers. PowerSourceCollection folds many power sources into one IsPowered flag.
 */
using GalraLin;
using GalraLin.Events;
using GalraLin.Flows;
using GalraLin.Maps;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using World.Elements;
using World.Elements.Enemies;
using World.Elements.Events;
using World.Elements.Player;
using World.Maps.Search;
using World.Undo;

namespace World.Maps
{
    public class Level : IDisposable
    {
        /// <summary>
        /// Raised at the end of every objective re-evaluation that happens before the level is
        /// completed, whichever status results.
        /// </summary>
        public event EventHandler ObjectiveStatusChanged;
        public IReadOnlyCollection<IObjective> Objectives { get { return _objectives; } }
        public ObjectiveStatus ObjectivesStatus { get; private set; }
        /// <summary>
        /// Set from the sender of the status change that made every objective complete; it stays
        /// null if that sender is not an Element.
        /// </summary>
        public Element LastCompletedObjective { get; private set; }
        public IPowerSource PowerSource { get; private set; }
        public event EventHandler AlarmRaised;
        public event EventHandler LevelCompleted;
        public LevelDefinition LevelDefinition { get; private set; }
        public ReadOnlyCollection<Veltatia> Players { get; private set; }
        /// <summary>
        /// Starts as the constructor argument and is widened by each Veltatia added while the
        /// markers are loaded, so after construction it covers every placed character.
        /// </summary>
        public PreferredCharacter DefaultCharacter { get; private set; }
        /// <summary>
        /// Three seconds: the delay between a loss (a failed objective or a non-CleanUp player
        /// destruction) and the automatic undo run by Update.
        /// </summary>
        public static TimeSpan UndoAfterLossTime { get; } = new TimeSpan(0, 0, 3);
        public LevelGoal LevelGoal { get; private set; }

        private ElementFactory _elementFactory;
        private UndoStateManager _undoStateManager;
        private PowerSourceCollection _powerSourceCollection;
        private List<Veltatia> _players;

        public Level(LevelDefinition levelDefinition, PlayerController playerController, PreferredCharacter defaultCharacter, LevelGoal levelGoal)
        {
            LevelDefinition = levelDefinition;
            _elementFactory = new ElementFactory(playerController);
            DefaultCharacter = defaultCharacter;
            LevelGoal = levelGoal;
            _undoStateManager = new UndoStateManager();
            _undoStateManager.UndoStateAddRequested += _undoStateManager_UndoStateAddRequested;
            _undoStateManager.Undoing += _undoStateManager_Undoing;
            _undoStateManager.UndoFinished += _undoStateManager_UndoFinished;

            // The same collection is exposed through the IPowerSource interface and kept privately
            // typed, so AddLevelDefinedElement can add to it.
            PowerSource = _powerSourceCollection = new PowerSourceCollection();
            LevelDefinedElements = new ReadOnlyDictionary<ElementMarker, Element>(_levelDefinedElements);
            LevelDefinedTiles = new ReadOnlyDictionary<TileMarker, Tile>(_levelDefinedTiles);
            Elements = new ReadOnlyCollection<Element>(_elements);
            _players = new List<Veltatia>();
            Players = new ReadOnlyCollection<Veltatia>(_players);
            // The size is copied before the tile array is allocated, and every later bounds check
            // uses these two values.
            SizeX = LevelDefinition.SizeX;
            SizeY = LevelDefinition.SizeY;
            Tiles = new Tile[SizeX, SizeY];
            for (int x = 0; x < SizeX; x++)
            {
                for (int y = 0; y < SizeY; y++)
                {
                    // Every cell starts with no flow; Initialize applies the defined flows after
                    // the elements exist.
                    Tiles[x, y] = new Tile(x, y, FlowType.None);
                }
            }
            for (int i = 0; i < LevelDefinition.MapData.Tiles.Count; i++)
            {
                // Maps each tile marker to the tile at its coordinates; a repeated marker throws
                // from Dictionary.Add, and out-of-range coordinates throw from the array.
                _levelDefinedTiles.Add(LevelDefinition.MapData.Tiles[i], Tiles[LevelDefinition.MapData.Tiles[i].X, LevelDefinition.MapData.Tiles[i].Y]);
            }
            for (int i = 0; i < LevelDefinition.MapData.Elements.Count; i++)
            {
                AddLevelDefinedElement(LevelDefinition.MapData.Elements[i]);
            }

            // Sorting by kind fixes the order in which Update and Recycle visit elements; elements
            // added later are appended unsorted.
            _elements.Sort(_kindComparer);
#pragma warning disable CS0618 // Type or member is obsolete
            AStarSearch = new AStarSearch(this);
#pragma warning restore CS0618 // Type or member is obsolete
#pragma warning disable CS0618 // Type or member is obsolete
            WanderSearch = new WanderSearch(this);
#pragma warning restore CS0618 // Type or member is obsolete
#pragma warning disable CS0618 // Type or member is obsolete
            BackAndForthSearch = new BackAndForthSearch(this);
#pragma warning restore CS0618 // Type or member is obsolete
            // Fireballs are created on demand by the store, and FireballStore_ElementCreated
            // registers each one with this level.
            FireballStore = new ElementStore<Fireball>(_elementFactory);
            FireballStore.ElementCreated += FireballStore_ElementCreated;
            EventAggregator.Subscribe<PlayerDestroyedEventArgs>(PlayerDestroyed);
            // DefaultCharacter has by now been widened by every Veltatia added. The input setup below
            // therefore reflects the characters actually placed.
            Initialize();
            // Any single-character or combined default other than Wimble starts input on Wark.
            if (DefaultCharacter==PreferredCharacter.Wimble)
                PlayerController.Instance.InputCharacter=PreferredCharacter.Wimble;
            else
                PlayerController.Instance.InputCharacter=PreferredCharacter.Wark;
            // Switching is allowed only when both characters were placed, which is known only
            // after every marker has been processed.
            PlayerController.Instance.CanSwitchCharacters=DefaultCharacter==PreferredCharacter.WarkAndWimble;
            // Teleporters are linked in ascending TeleportIndex order, whatever their position in
            // the kind-sorted element list.
            Teleporter.ChainTeleporters(_elements.Where(t=>t.Category==GameObjectKind.Teleporter).Cast<Teleporter>().OrderBy(t=>t.TeleportIndex).ToList());
            // Raised last, so listeners see a fully built level with flows, input setup and
            // teleporter links in place.
            LevelLoadedEventArgs.Raise();
        }

        private void _undoStateManager_Undoing(object sender, EventArgs e)
        {
            // Each value is read back under the same name key it was saved with in
            // _undoStateManager_UndoStateAddRequested, so the two handlers must list the same
            // keys.
            PlayerController.Instance.InputCharacter=_undoStateManager.Undo<PreferredCharacter>(nameof(PlayerController.Instance.InputCharacter));
            // Clearing the countdown here stops a pending loss timer from firing a second undo
            // after this one.
            UndoAfterLossTimeRemaining=TimeSpan.Zero;
            IsAlarmRaised = _undoStateManager.Undo<bool>(nameof(IsAlarmRaised));
        }

        private void _undoStateManager_UndoFinished(object sender, EventArgs e)
        {
            UndoAfterLossTimeRemaining=TimeSpan.Zero;
        }

        private void _undoStateManager_UndoStateAddRequested(object sender, EventArgs e)
        {
            // Only the input character and the alarm flag are snapshotted at this level; the
            // elements are left to the undo manager.
            _undoStateManager.AddUndoState(PlayerController.Instance.InputCharacter, nameof(PlayerController.Instance.InputCharacter));
            _undoStateManager.AddUndoState(IsAlarmRaised, nameof(IsAlarmRaised));
        }

        public void RaiseAlarm()
        {
            // Repeat calls do nothing, so AlarmRaised fires at most once until Recycle or an undo
            // clears the flag.
            if (IsAlarmRaised) return;
            IsAlarmRaised=true;
            AlarmRaised?.Invoke(this, EventArgs.Empty);
        }

        public void Update (GameTime gameTime)
        {
            // Indexing by count instead of foreach lets an element's Update add elements, such as
            // fireballs, without breaking the loop; the new ones are updated in the same pass.
            for (int i = 0; i < _elements.Count; i++)
            {
                _elements[i].Update(gameTime);
            }
            // A zero value means no loss is pending. For example, at 16 ms per frame a 3-second
            // countdown reaches zero on the 188th frame and starts the undo.
            if (UndoAfterLossTimeRemaining>TimeSpan.Zero)
            {
                UndoAfterLossTimeRemaining-=gameTime.ElapsedGameTime;
                if (UndoAfterLossTimeRemaining<=TimeSpan.Zero)
                {
                    // The overshoot is clamped to zero so the undo runs only once.
                    UndoAfterLossTimeRemaining=TimeSpan.Zero;
                    UndoMachine.Undo();
                }
            }
        }

        public Boolean IsPlayableLocation(Point mapLocation)
        {
            // Playable bounds come from the level definition and can be smaller than the full grid
            // checked by IsValidLocation.
            return LevelDefinition.PlayableBounds.Contains(mapLocation);
        }

        public Boolean IsValidLocation(Point mapLocation)
        {
            return IsValidLocation(mapLocation.X, mapLocation.Y);
        }

        public Boolean IsValidLocation(Int32 xLocation, Int32 yLocation)
        {
            // Valid coordinates are 0..SizeX-1 and 0..SizeY-1; for a 10x8 map, (10, 0) and (0, -1)
            // are both rejected.
            if (xLocation < 0 || xLocation >= SizeX || yLocation < 0 || yLocation >= SizeY)
                return false;
            return true;
        }

        public Tile GetTile(Point mapLocation)
        {
            if (IsValidLocation(mapLocation))
                return Tiles[mapLocation.X, mapLocation.Y];
            // Off-map points get the shared InvalidTile instead of null, so callers can use the
            // result without a null check.
            return InvalidTile;
        }
        public System.Collections.ObjectModel.ReadOnlyCollection<Element> GetElementsFromLocation(Point mapLocation)
        {
            // The location is not bounds-checked, so callers must pass a valid point or the array
            // access throws.
            return Tiles[mapLocation.X, mapLocation.Y].Elements;
        }

        public FlowType GetNeighboringTileFlowType(Tile tile, Direction direction)
        {
            // The neighbor is found by adding the direction's unit offset to the tile's position.
            Point neighbor = tile.MapLocation + DirectionXNAInterop.PointFromDirection(direction);
            if (!IsValidLocation(neighbor)) return tile.FlowType;// the tile's flow is the only flow to go off the board
            return Tiles[neighbor.X, neighbor.Y].FlowType;
        }

        public List<Tile> GetAllNeighboringTiles(Tile tile)
        {
            List<Tile> tiles = new List<Tile>();

            // Walks the 3x3 block around the tile, the tile itself included, so the result holds
            // up to nine tiles, or four at a corner.
            for (int yy = tile.MapLocation.Y-1; yy <= tile.MapLocation.Y+1; yy++)
            {
                for (int xx = tile.MapLocation.X-1; xx <= tile.MapLocation.X+1; xx++)
                {
                    if (IsValidLocation(xx, yy))
                    {
                        tiles.Add(Tiles[xx, yy]);
                    }
                }
            }
            return tiles;
        }

        public Int32 GetFlowHashCode(Tile tile, FlowType flowType)
        {
            // A tile with no flow of its own gets -1, so there is no connection pattern to look
            // up.
            if (tile.FlowType==FlowType.None) return -1;
            Boolean NW = FlowUtilities.FlowConnects(flowType, GetNeighboringTileFlowType(tile, Direction.Northwest), true);
            Boolean N = FlowUtilities.FlowConnects(flowType, GetNeighboringTileFlowType(tile, Direction.North), true);
            Boolean NE = FlowUtilities.FlowConnects(flowType, GetNeighboringTileFlowType(tile, Direction.Northeast), true);
            Boolean W = FlowUtilities.FlowConnects(flowType, GetNeighboringTileFlowType(tile, Direction.West), true);
            Boolean E = FlowUtilities.FlowConnects(flowType, GetNeighboringTileFlowType(tile, Direction.East), true);
            Boolean SW = FlowUtilities.FlowConnects(flowType, GetNeighboringTileFlowType(tile, Direction.Southwest), true);
            Boolean S = FlowUtilities.FlowConnects(flowType, GetNeighboringTileFlowType(tile, Direction.South), true);
            Boolean SE = FlowUtilities.FlowConnects(flowType, GetNeighboringTileFlowType(tile, Direction.Southeast), true);
            // All eight neighbors are tested against the requested flow type, which can differ
            // from the tile's own, and the results are packed into one code by FlowUtilities.
            return FlowUtilities.GetFlowHashCode(W, N, E, S, NW, NE, SE, SW);
        }

        public void Recycle()
        {
            // Cancelling the countdown first stops a pending loss undo from firing against the
            // reset level.
            UndoAfterLossTimeRemaining=TimeSpan.Zero;
            for (int i = 0; i < _elements.Count; i++)
            {
                // CleanUp destruction is ignored by PlayerDestroyed, so resetting players does not
                // start a loss countdown.
                _elements[i].Destroy(DestroyReason.CleanUp);
            }
            for (int x = 0; x < SizeX; x++)
            {
                for (int y = 0; y < SizeY; y++)
                {
                    Tiles[x, y].Recycle();
                }
            }
            // Elements are recycled only after all tiles are cleared, so each element starts again
            // on empty tiles.
            for (int i = 0; i < _elements.Count; i++)
            {
                _elements[i].Recycle();
            }
            IsLevelCompleted=false;
            IsAlarmRaised=false;
            // Initialize reapplies every marker and flow and unlocks the undo command that Finish
            // locked.
            Initialize();
        }

        private void Finish()
        {
            // This guard makes completion happen once, even if several objective changes report
            // completion.
            if (IsLevelCompleted == false)
            {
                // Locking undo keeps a completed level from being rolled back; Initialize unlocks
                // it again.
                UndoMachine.IsUndoCommandLocked = true;
                IsLevelCompleted = true;
                LevelCompleted?.Invoke(this, EventArgs.Empty);
                LevelCompletedEventArgs.Raise(this);
            }
        }

        private static readonly Point s_invalidLocation = new Point(-1, -1);
        private Dictionary<TileMarker, Tile> _levelDefinedTiles = new Dictionary<TileMarker, Tile>();
        private Dictionary<ElementMarker, Element> _levelDefinedElements = new Dictionary<ElementMarker, Element>();
        private List<Element> _elements = new List<Element>();
        private static ElementKindComparer _kindComparer = new ElementKindComparer();
        private List<IObjective> _objectives = new List<IObjective>();
        private InvalidTile _invalidTile = new InvalidTile();

        public Tile this[Point point]
        {
            // The indexer does no bounds check, unlike GetTile.
            get { return Tiles[point.X, point.Y]; }
        }

        public InvalidTile InvalidTile { get { return _invalidTile; } }
        public Int32 SizeX { get; private set; }
        public Int32 SizeY { get; private set; }
        public Tile[,] Tiles { get; private set; }
        public bool IsAlarmRaised { get; private set; }
        public Boolean IsLevelCompleted { get; private set; }
        public TimeSpan UndoAfterLossTimeRemaining { get; private set; }
        public ReadOnlyDictionary<ElementMarker, Element> LevelDefinedElements { get; private set; }
        public ReadOnlyDictionary<TileMarker, Tile> LevelDefinedTiles { get; private set; }
        public ReadOnlyCollection<Element> Elements { get; private set; }
        /// <summary>
        /// Stickers are served straight from the map data, not copied into the level.
        /// </summary>
        public ReadOnlyCollection<StickerMarker> TileStickers { get { return LevelDefinition.MapData.Stickers; } }
        public ElementStore<Fireball> FireballStore { get; private set; }
        public AStarSearch AStarSearch { get; private set; }
        public WanderSearch WanderSearch { get; private set; }
        public BackAndForthSearch BackAndForthSearch { get; private set; }

        public void DestroyFlows()
        {
            for (int yTile = 0; yTile < SizeY; yTile++)
            {
                for (int xTile = 0; xTile < SizeX; xTile++)
                {
                    Tiles[xTile, yTile].FlowType = FlowType.None;
                }
            }
        }

        public void DestroyAll(params GameObjectKind[] toPreserve)
        {
            // With no arguments, toPreserve is empty and every element is destroyed with CleanUp.
            for (int i = 0; i < Elements.Count; i++)
            {
                if (!toPreserve.Contains(Elements[i].Category))
                {
                    Elements[i].Destroy(DestroyReason.CleanUp);
                }
            }
        }

        private void Initialize()
        {
            UndoMachine.IsUndoCommandLocked=false;
            foreach (var keyValuePair in _levelDefinedElements)
            {
                // Each level-defined element is reset from the marker it was created from, which
                // makes Initialize usable both at construction and in Recycle.
                keyValuePair.Value.SetFromMarker(keyValuePair.Key);
            }
            foreach (FlowMarker item in LevelDefinition.MapData.Flows)
            {
                // Defined flows are applied on top of whatever the tiles hold, so Recycle must
                // clear the tiles first.
                Tiles[item.X, item.Y].FlowType = item.FlowType;
            }
        }

        public void AddTemporaryElement(Element element)
        {
            // Temporary elements join the update list but get no Destroyed handler and no
            // objective, player or power-source role.
            element.RegisterLevel(this);
            _elements.Add(element);
        }

        private void AddLevelDefinedElement(ElementMarker elementMarker)
        {
            if (elementMarker.Kind==GameObjectKind.Veltatia)
            {
                // The marker's name is rewritten in place to a concrete character before the
                // factory reads it.
                elementMarker.Name=PlayerCharacterUtilities.CoerceToRealCharacter(elementMarker.Name, DefaultCharacter).ToString();
            }
            Element element = _elementFactory.CreateElement(elementMarker);
            element.RegisterLevel(this);
            // The marker is the key Initialize later uses to reset this element; a repeated marker
            // throws.
            _levelDefinedElements.Add(elementMarker, element);
            _elements.Add(element);
            // Every defined element is unhooked from its tiles when destroyed.
            element.Destroyed += Element_Destroyed;
            Veltatia player = element as Veltatia;
            if (player != null)
            {
                _players.Add(player);
                // Each added player widens DefaultCharacter, so a level with one Wark and one
                // Wimble ends up allowing both.
                DefaultCharacter = PlayerCharacterUtilities.AddPlayerCharacterAvailability(DefaultCharacter, player.Character);
            }
            IObjective objective = element as IObjective;
            if (objective != null)
            {
                _objectives.Add(objective);
                // Objectives report changes through Objective_ObjectiveStatusChanged, which
                // re-evaluates the whole set.
                objective.ObjectiveStatusChanged += Objective_ObjectiveStatusChanged;
            }
            IPowerSource powerSource = element as IPowerSource;
            if (powerSource != null)
            {
                // Adding a source recomputes the collection's combined power state at once.
                _powerSourceCollection.Add(powerSource);
            }
        }

        private void Objective_ObjectiveStatusChanged(object sender, EventArgs e)
        {
            if (IsLevelCompleted)
                return;
            // Order of checks: any failure wins, then any destroyed player keeps the status
            // Incomplete, and only then is full completion tested. With objectives Complete,
            // Complete and Failed, the result is Failed.
            ObjectivesStatus=ObjectiveStatus.Incomplete;
            if (_objectives.Any(t=>t.ObjectiveStatus == ObjectiveStatus.Failed))
            {
                ObjectivesStatus=ObjectiveStatus.Failed;
                // A failure starts a full three-second countdown, replacing any time left on a
                // running one.
                UndoAfterLossTimeRemaining=UndoAfterLossTime;
            }
            else if (Players.Any(t=>t.IsDestroyed))
            {
            }
            else if (_objectives.All(t=>t.ObjectiveStatus == ObjectiveStatus.Complete))
            {
                ObjectivesStatus=ObjectiveStatus.Complete;
                LastCompletedObjective=sender as Element;
                // Finish locks undo and raises completion, and the IsLevelCompleted guard above
                // then blocks further re-evaluation.
                Finish();
                //boy howdy did we win
            }
            ObjectiveStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// CleanUp destruction, as used by Recycle and DestroyAll, never starts the loss countdown.
        /// </summary>
        private void PlayerDestroyed(PlayerDestroyedEventArgs e)
        {
            // Any other reason restarts the countdown at the full three seconds.
            if (e.Reason != DestroyReason.CleanUp)
                UndoAfterLossTimeRemaining=UndoAfterLossTime;
        }

        private void Element_Destroyed(object sender, DestroyedEventArgs e)
        {
            // The element is unregistered from its current tile; off-map locations resolve to
            // InvalidTile.
            GetTile(e.DestroyedElement.MapLocation)?.UnregisterElement(e.DestroyedElement, false);
            if (e.DestroyedElement.IsMoving)
            {
                // An element destroyed in mid-move is also registered on its destination tile, so
                // both tiles are cleared.
                GetTile(e.DestroyedElement.MovingToMapLocation)?.UnregisterElement(e.DestroyedElement, false);
            }
        }

        private void FireballStore_ElementCreated(object sender, Fireball e)
        {
            // Store-created fireballs are added to the update list only, like temporary elements.
            e.RegisterLevel(this);
            _elements.Add(e);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {

                // The aggregator subscription is static, so leaving it would keep this level alive
                // and reacting to player destructions after disposal.
                EventAggregator.Unsubscribe<PlayerDestroyedEventArgs>(PlayerDestroyed);
                if (_undoStateManager != null)
                {
                    _undoStateManager.UndoStateAddRequested -= _undoStateManager_UndoStateAddRequested;
                    _undoStateManager.Undoing -= _undoStateManager_Undoing;
                    _undoStateManager.UndoFinished-=_undoStateManager_UndoFinished;
                    _undoStateManager.Dispose();
                    _undoStateManager=null;
                }
                if (_elements != null)
                {
                    // The handler is detached from each element before it is disposed, so disposal
                    // cannot run Element_Destroyed against a level being torn down.
                    while(_elements.Count > 0)
                    {
                        _elements[0].Destroyed-= Element_Destroyed;
                        _elements[0].Dispose();
                        _elements.RemoveAt(0);
                    }
                }
                if (_objectives != null)
                {
                    for (int i = 0; i < _objectives.Count; i++)
                    {
                        _objectives[i].ObjectiveStatusChanged-=Objective_ObjectiveStatusChanged;
                    }
                    _objectives.Clear();
                }
                if (FireballStore != null)
                {
                    FireballStore.ElementCreated-=FireballStore_ElementCreated;
                    FireballStore.Dispose();
                    FireballStore=null;
                }
            }
        }
    }



    public class PowerSourceCollection : IPowerSource, IDisposable
    {
        /// <summary>
        /// The sources are kept in the order they were added, and their IsPoweredChanged handlers
        /// stay attached until Dispose.
        /// </summary>
        private List<IPowerSource> _powerSources = new List<IPowerSource>();
        public event EventHandler IsPoweredChanged;

        private bool _isPowered;
        public bool IsPowered
        {
            get { return _isPowered; }
            // Listeners are notified only on a real change, so recomputing to the same value
            // raises no event.
            protected set
            {
                if (_isPowered != value)
                {
                    _isPowered = value;
                    IsPoweredChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void Add(IPowerSource powerSource)
        {
            powerSource.IsPoweredChanged += PowerSource_IsPoweredChanged;
            _powerSources.Add(powerSource);
            // The combined value is refreshed with every addition, because one unpowered source
            // makes the whole collection unpowered.
            FindIsPowered();
        }

        private void FindIsPowered()
        {
            // The collection is powered only if every source is. Before any Add, no computation
            // has run and the value stays false.
            IsPowered = _powerSources.All(t => t.IsPowered);
        }

        private void PowerSource_IsPoweredChanged(object sender, EventArgs e)
        {
            // Any source change triggers a full recompute over all sources, not an update from the
            // sender alone.
            FindIsPowered();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_powerSources != null)
                {
                    for (int i = 0; i < _powerSources.Count; i++)
                    {
                        // Handlers are detached before the list is dropped, so sources that
                        // outlive the collection do not call back into it.
                        _powerSources[i].IsPoweredChanged -= PowerSource_IsPoweredChanged;
                    }
                    _powerSources.Clear();
                    _powerSources=null;
                }
            }
        }
    }
}
