using GalraLin;
using GalraLin.Turret;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using World.Elements.Player;
using World.Maps;

namespace World.Elements.Enemies
{
    /// <summary>
    /// The tiles a turret sees along one direction: from the tile next to the turret up to and
    /// including the first tile that blocks sight, or the edge of the playable area.
    /// </summary>
    public class TurretTargetRegion : IDisposable
    {
        private Direction _direction;
        private Level _level;
        private TurretBase _turret;
        private List<Tile> _interestedTiles = new List<Tile>();

        /// <summary>
        /// Raised when any tile in sight changes, so the turret can look again.
        /// </summary>
        public event EventHandler InterestedTilesUpdated;

        /// <summary>
        /// One object for the life of the region; CheckTarget rewrites its values.
        /// </summary>
        public TurretTargetState TurretTargetSightState { get; private set; }

        public TurretTargetRegion(Direction direction, Level level, TurretBase turret)
        {
            _direction = direction;
            _level = level;
            _turret = turret;
            TurretTargetSightState = new TurretTargetState { DirectionToTarget = direction, TargetSightState = TargetSightState.NotSeen };
        }

        /// <summary>
        /// Looks along the direction from where the turret stands now. A player standing in sight
        /// is Sighted; one still moving onto a tile in sight is OneTileAway; otherwise NotSeen.
        /// The tiles looked at become the interested tiles.
        /// </summary>
        public void CheckTarget()
        {
            ClearInterestedTiles();
            var state = TurretTargetSightState;
            state.DirectionToTarget = _direction;
            state.TargetSightState = TargetSightState.NotSeen;
            state.Deemphasize = false;
            state.DistanceToTarget = 0;
            state.TargetLocation = _turret.MapLocation;

            Point step = DirectionXNAInterop.PointFromDirection(_direction);
            Point location = _turret.MapLocation + step;
            while (_level.IsPlayableLocation(location))
            {
                Tile tile = _level[location];
                _interestedTiles.Add(tile);
                tile.TileUpdated += Tile_TileUpdated;
                state.DistanceToTarget++;
                state.TargetLocation = location;

                for (int i = 0; i < tile.Elements.Count; i++)
                {
                    var player = tile.Elements[i] as Veltatia;
                    // A submerged player does not block sight and cannot be seen.
                    if (player == null || player.IsDestroyed || !player.BlocksSight)
                    {
                        continue;
                    }
                    if (!player.IsMoving && player.MapLocation == location)
                    {
                        state.TargetSightState = TargetSightState.Sighted;
                        return;
                    }
                    if (player.IsMoving && player.MovingToMapLocation == location)
                    {
                        state.TargetSightState = TargetSightState.OneTileAway;
                        return;
                    }
                }

                if (tile.TileProperties.IsSightBlocked)
                {
                    return;
                }
                location += step;
            }
        }

        public void ClearInterestedTiles()
        {
            for (int i = 0; i < _interestedTiles.Count; i++)
            {
                _interestedTiles[i].TileUpdated -= Tile_TileUpdated;
            }
            _interestedTiles.Clear();
        }

        private void Tile_TileUpdated(object sender, EventArgs e)
        {
            InterestedTilesUpdated?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            ClearInterestedTiles();
        }
    }
}
