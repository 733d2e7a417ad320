/*
 * A factory product that moves in its facing direction on its own, one step per second, and wraps
 * around the map edges. It has no blocking, flammability or undo state.
 */
namespace World.Elements.Enemies
{
    using System;
    using GalraLin;
    using Maps;
    using Microsoft.Xna.Framework;

    public class FactoryProduct : Element
    {
        public override GameObjectKind Category => GameObjectKind.FactoryProduct;

        /// <summary>
        /// Each move takes one second.
        /// </summary>
        public override TimeSpan MoveTime => new TimeSpan(0, 0, 0, 1);

        public FactoryProduct() : base(false)
        {
            IsFlammable = false;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            BlocksSight = false;
            BlocksMovement = false;
            BlocksLiquid = false;
            IsFlammable = false;
        }

        protected override void OnIdle()
        {
            // An idle product with a facing starts moving. One with no facing stays still.
            if (Facing != Direction.None)
            {
                Move(Facing, MovementType.Involuntary);
            }
        }

        protected override void OnMovingFinished(
            ElementMovingFinishedEventArgs movingFinishedEventArgs)
        {
            base.OnMovingFinished(movingFinishedEventArgs);

            // When a move ends off the map, the product is placed one cell outside the opposite
            // edge, so the next move brings it back onto the map. For example, with SizeX 10, a
            // product at X -1 moving west is placed at X 10 and then moves to 9.
            if (!Level.IsValidLocation(MapLocation))
            {
                Point newPoint = MapLocation;
                if (MapLocation.X < 0)
                {
                    newPoint = new Point(Level.SizeX, MapLocation.Y);
                }
                else if (MapLocation.X >= Level.SizeX)
                {
                    newPoint = new Point(-1, MapLocation.Y);
                }

                // The Y check runs after the X check and builds its point from the current X, so
                // it replaces the X result when both axes are out of range.
                if (MapLocation.Y < 0)
                {
                    newPoint = new Point(MapLocation.X, Level.SizeY);
                }
                else if (MapLocation.Y >= Level.SizeY)
                {
                    newPoint = new Point(MapLocation.X, -1);
                }

                MoveLocation(newPoint, newPoint, MovementType.Involuntary);
            }

            // Movement continues after every finished move, so a product keeps travelling until
            // something stops it.
            Move(Facing, MovementType.Involuntary);
        }

        /// <summary>
        /// Products record and restore nothing on undo.
        /// </summary>
        protected override void OnUndoing()
        {
        }

        protected override void OnUndoStateRequested()
        {
        }
    }
}
