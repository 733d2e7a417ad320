/*
 * Holds a map's data and grid size, and derives an inset playable rectangle that decides whether a
 * cell without a defined tile gets an in-bounds or out-of-bounds checkerboard name.
 */
using System;
using GalraLin;
using GalraLin.Maps;
using Microsoft.Xna.Framework;

namespace World.Maps
{
    public class LevelDefinition
    {
        public MapData MapData { get; private set; }
        public int SizeX { get; private set; }
        public int SizeY { get; private set; }
        public Rectangle PlayableBounds { get; private set; }

        public LevelDefinition(MapData mapData, int sizeX = 13, int sizeY = 10, int marginX = 1, int marginY = 1)
        {
            MapData = mapData;
            SizeX = sizeX;
            SizeY = sizeY;
            // The margin is trimmed from both sides, so the defaults give Rectangle(1, 1, 11, 8),
            // covering columns 1 to 11 and rows 1 to 8.
            PlayableBounds = new Rectangle(marginX, marginY, SizeX - marginX * 2, SizeY - marginY * 2);
        }

        public string GetUndefinedTileVisualName(Point mapLocation)
        {
            if (PlayableBounds.Contains(mapLocation))
            {
                return OddityUtilities.IsOdd(mapLocation.X, mapLocation.Y) ? "OddTile" : "EvenTile";
            }
            return OddityUtilities.IsOdd(mapLocation.X, mapLocation.Y) ? "OddTileOOB" : "EvenTileOOB";
        }
    }
}
