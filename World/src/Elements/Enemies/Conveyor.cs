/*
 * A conveyor that pushes every pushable, landed, stationary element on its tile in its Direction.
 * It reacts when an element finishes moving onto its own tile or the tile in front, listening with
 * a priority taken from its category. If nothing gets pushed while the player stands on it facing
 * a pushable block, it also watches the tile beyond that block, so the push is retried once that
 * tile changes. It drops all tile subscriptions while an undo runs, then subscribes again and
 * tries a push afterwards.
 */
namespace World.Elements.Enemies
{
    using System.Collections.Generic;
    using System.Linq;
    using GalraLin;
    using GalraLin.Events;
    using Maps;
    using static GalraLin.DirectionUtilities;

    public class Conveyor : Element
    {
        public Direction Direction { get; private set; }
        public override GameObjectKind Category => GameObjectKind.Conveyor;

        /// <summary>
        /// Holds the conveyor's own tile, the tile in front when that location is playable, and
        /// possibly the tile beyond it.
        /// </summary>
        private List<Tile> _interestedTiles = new List<Tile>();

        public Conveyor(Direction direction) : base(false)
        {
            Direction = direction;
            EventAggregator.Subscribe<Undo.UndoStartedEventArgs>(UndoStarted);
            EventAggregator.Subscribe<Undo.UndoFinishedEventArgs>(UndoFinished);
        }

        protected override void OnFirstUpdate()
        {
            base.OnFirstUpdate();
            SetInterestedTiles();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            ClearInterestedTiles();
            // The conveyor never blocks movement or sight and cannot burn.
            IsFlammable = BlocksSight = BlocksMovement = false;
        }

        public static bool IsConveyorable(Element element)
        {
            // An element is conveyed only if it is intact, standing still, landed and pushable.
            if (element.IsDestroyed ||
                element.IsMoving ||
                element.SurfaceStatus != SurfaceStatus.Landed)
            {
                return false;
            }
            
            if (element.IsPushable)
            {
                return true;
            }

            return false;
        }

        private void SetInterestedTiles()
        {
            _interestedTiles.Add(Level[MapLocation]);
            // The tile to watch in front is found from Facing, while the pushes themselves use
            // Direction.
            var frontLocation = MapLocation + DirectionXNAInterop.PointFromDirection(Facing);
            if (Level.IsPlayableLocation(frontLocation))
            {
                _interestedTiles.Add(Level[frontLocation]);
            }

            for (int i = 0; i < _interestedTiles.Count; i++)
            {
                _interestedTiles[i].PrioritizedElementFinishedMovingToTile.Add(
                    Tile_ElementFinishedMovingToTile, (int)Category);
            }
            // This may add a third watched tile when the player is already waiting behind a block.
            CheckIfPlayerIsBlockedByABlockTheyCouldPush();
        }

        private void ClearInterestedTiles()
        {
            for (int i = 0; i < _interestedTiles.Count; i++)
            {
                _interestedTiles[i].PrioritizedElementFinishedMovingToTile.Remove(
                    Tile_ElementFinishedMovingToTile);
            }
            _interestedTiles.Clear();
        }

        private void TryPush()
        {
            if (IsDestroyed)
            {
                return;
            }

            Direction direction = Direction.None;
            // Each eligible element is pushed. Only the last push's result is kept, and it stays
            // None if no element was eligible.
            for (int i = 0; i < Level[MapLocation].Elements.Count; i++)
            {
                Element element = Level[MapLocation].Elements[i];
                if (IsConveyorable(element))
                {
                    direction = element.Push(Direction, this, null);
                }
            }

            if (direction == Direction.None)
            {
                // When nothing moved, the conveyor checks whether it should also watch the tile
                // beyond a blocking block.
                CheckIfPlayerIsBlockedByABlockTheyCouldPush();
            }
        }

        private void CheckIfPlayerIsBlockedByABlockTheyCouldPush()
        {
            // It runs only while exactly the own and front tiles are watched. This avoids adding
            // the extra tile twice and skips conveyors whose front location is not playable.
            if (_interestedTiles.Count != 2)
            {
                return;
            }

            var platformLocation = MapLocation +
                DirectionXNAInterop.PointFromDirection(Facing);
            // For example, with the player on the conveyor and a pushable block on the tile ahead,
            // the tile two steps ahead is watched, so that a change there triggers TryPush again.
            if (Level[MapLocation].Elements.Any(t => t.Category == GameObjectKind.Veltatia))
            {
                if (Level[platformLocation].Elements.Any(
                    t => t.IsPushable && t.Category != GameObjectKind.Veltatia))
                {
                    var frontLocation = platformLocation +
                        DirectionXNAInterop.PointFromDirection(Facing);
                    if (Level.IsPlayableLocation(frontLocation))
                    {
                        _interestedTiles.Add(Level[frontLocation]);
                        _interestedTiles.Last().PrioritizedElementFinishedMovingToTile
                            .Add(Tile_ElementFinishedMovingToTile,(int)Category);
                    }
                }
            }
        }

        private void UndoStarted(Undo.UndoStartedEventArgs e)
        {
            ClearInterestedTiles();
        }

        /// <summary>
        /// Subscribing again rebuilds the watched tiles from the restored state before a push is
        /// attempted.
        /// </summary>
        private void UndoFinished(Undo.UndoFinishedEventArgs e)
        {
            SetInterestedTiles();
            TryPush();
        }

        private void Tile_ElementFinishedMovingToTile(object sender, System.EventArgs e)
        {
            TryPush();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearInterestedTiles();
                EventAggregator.Unsubscribe<Undo.UndoStartedEventArgs>(UndoStarted);
                EventAggregator.Unsubscribe<Undo.UndoFinishedEventArgs>(UndoFinished);
            }
            base.Dispose(disposing);
        }
    }
}
