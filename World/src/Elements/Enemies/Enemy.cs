/*
 * Base class for enemies that can be trapped. Trapping stops their movement attempts and makes
 * them listen to the four neighbouring tiles. Any update to one of those tiles frees the enemy,
 * which drops the listeners and lets it move again. An undo always frees it.
 */
namespace World.Elements.Enemies
{
    using System;
    using System.Collections.Generic;
    using GalraLin;
    using Microsoft.Xna.Framework;
    using static GalraLin.DirectionUtilities;
    using Maps;

    public abstract class Enemy : Element
    {
        private bool _isTrapped;
        public bool IsAIEnabled { get; set; } = true;
        /// <summary>
        /// Derived enemies read this flag to decide whether to try moving. Being trapped turns it
        /// off.
        /// </summary>
        protected bool AttemptToMove { get; set; } = true;

        public event EventHandler Trapped;

        public bool IsTrapped
        {
            get => _isTrapped;
            // Setting a new value calls OnTrapped or OnFreed, while setting the same value again
            // does nothing.
            protected set
            {
                if (_isTrapped != value)
                {
                    _isTrapped = value;
                    if (IsTrapped)
                    {
                        OnTrapped();
                    }
                    else
                    {
                        OnFreed();
                    }
                }
            }
        }

        /// <summary>
        /// These are the neighbour tiles being watched while trapped. The list must be cleared
        /// along with the subscriptions to avoid duplicate handlers.
        /// </summary>
        protected List<Maps.Tile> _trappedTiles = new List<Maps.Tile>();

        public Enemy() : base(true)
        {
        }

        protected void ListenForTileChanges()
        {
            // It clears first, so calling this repeatedly never stacks handlers on the same tile.
            ClearTiles();
            for (int i = 0; i < CardinalDirections.Count; i++)
            {
                Point location =
                    MapLocation + DirectionXNAInterop.PointFromDirection(CardinalDirections[i]);
                // Neighbours that are not playable are skipped, so an enemy on an edge watches
                // fewer than four tiles.
                if (Level.IsPlayableLocation(location))
                {
                    Maps.Tile tile = Level[location];
                    _trappedTiles.Add(tile);
                    tile.TileUpdated += Tile_TileUpdated;
                }
            }
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            AttemptToMove = true;
        }

        protected virtual void OnTrapped()
        {
            AttemptToMove = false;
            ListenForTileChanges();
            // The event fires after the listeners are in place, so a handler that changes a tile
            // already counts as a change.
            Trapped?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnFreed()
        {
            ClearTiles();
            AttemptToMove = true;
        }

        protected override void OnUndoing()
        {
            IsTrapped = false;
            base.OnUndoing();
        }

        private void ClearTiles()
        {
            for (int i = 0; i < _trappedTiles.Count; i++)
            {
                _trappedTiles[i].TileUpdated -= Tile_TileUpdated;
            }
            _trappedTiles.Clear();
        }

        private void Tile_TileUpdated(object sender, EventArgs e)
        {
            // Any change on a watched neighbour frees the enemy, and OnFreed then removes every
            // tile listener.
            IsTrapped = false;
        }
    }
}
