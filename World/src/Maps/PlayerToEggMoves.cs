/*
 * Queues autopilot moves that bring the Veltatia element into the egg, going straight in along a
 * shared row or detouring sideways around it when they share no row.
 */
using System.Linq;
using GalraLin;
using World.Elements;

namespace World.Maps
{
    public static class PlayerToEggMoves
    {
        public static void SetMoves(Level level)
        {
            // Only the first element of each kind is used if a level holds several.
            World.Elements.Player.Veltatia veltatia = level.Elements.Where(t => t.Category == GameObjectKind.Veltatia).FirstOrDefault() as World.Elements.Player.Veltatia;
            World.Elements.Player.Egg egg = level.Elements.Where(t => t.Category == GameObjectKind.Egg).FirstOrDefault() as World.Elements.Player.Egg;
            SetMoves(veltatia, egg);
        }
        public static void SetMoves(World.Elements.Player.Veltatia veltatia, World.Elements.Player.Egg egg)
        {
            // This runs before any branch, so it happens even when only a Direction.None move is
            // queued.
            veltatia.ForceUnsubmerge();
            // A non-adjacent pair gets one Direction.None move and nothing else.
            if (!DirectionXNAInterop.IsAdjacent(veltatia.MapLocation, egg.MapLocation))
            {
                veltatia.PlayerController.AddAutoPilotMove(Direction.None);
                return;
            }
            // On the same row a single East or West step moves straight toward the egg, East when
            // the Veltatia has the smaller X.
            if (veltatia.MapLocation.Y == egg.MapLocation.Y)
            {
                if (veltatia.MapLocation.X < egg.MapLocation.X)
                {
                    veltatia.PlayerController.AddAutoPilotMove(Direction.East);
                }
                else
                {
                    veltatia.PlayerController.AddAutoPilotMove(Direction.West);
                }
                return;
            }
            // The Veltatia is on a smaller Y: it sidesteps, moves one row South, then steps back
            // the other way toward the egg.
            if (veltatia.MapLocation.Y < egg.MapLocation.Y)
            {
                // The detour goes West first unless the egg's X is 1 or less, in which case it is
                // mirrored to the East side.
                if (egg.MapLocation.X > 1)
                {
                    veltatia.PlayerController.AddAutoPilotMove(Direction.West);
                    veltatia.PlayerController.AddAutoPilotMove(Direction.South);
                    veltatia.PlayerController.AddAutoPilotMove(Direction.East);
                }
                else
                {
                    veltatia.PlayerController.AddAutoPilotMove(Direction.East);
                    veltatia.PlayerController.AddAutoPilotMove(Direction.South);
                    veltatia.PlayerController.AddAutoPilotMove(Direction.West);
                }
                return;
            }
            // The Veltatia is on a larger Y, so the same sidestep detour is used with North as the
            // middle move.
            if (egg.MapLocation.X > 1)
            {
                veltatia.PlayerController.AddAutoPilotMove(Direction.West);
                veltatia.PlayerController.AddAutoPilotMove(Direction.North);
                veltatia.PlayerController.AddAutoPilotMove(Direction.East);
            }
            else
            {
                veltatia.PlayerController.AddAutoPilotMove(Direction.East);
                veltatia.PlayerController.AddAutoPilotMove(Direction.North);
                veltatia.PlayerController.AddAutoPilotMove(Direction.West);
            }
        }
    }
}
