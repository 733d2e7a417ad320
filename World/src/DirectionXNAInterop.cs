/*
 * Converts between GalraLin Direction values and XNA grid geometry (Point, Vector2 and Rectangle),
 * where negative Y is North and positive Y is South. PointFromDirection and VectorFromDirection
 * turn a direction into a step. DirectionFromPoint, DirectionFromPoints and
 * DirectionFromPointOnRectangle go the other way. DirectionFromPoints chains
 * DirectedPointFromPoints into DirectionFromPoint, and GetTileDirection runs
 * DirectionFromPointOnRectangle on two rectangles in turn. The rectangle helpers build inclusive
 * rectangles from corner points and test whether two rectangles share a row or column band.
 */
namespace World
{
    using System;
    using GalraLin;
    using Microsoft.Xna.Framework;
    public static class DirectionXNAInterop
    {
        #region Methods

        /// <summary>
        /// True only for orthogonal neighbours one step apart. (3,4) and (4,4) differ by (-1,0) and
        /// pass. (3,4) and (4,5) fail the diagonal check, and (3,4) and (5,4) fail the range check.
        /// </summary>
        public static bool IsAdjacent(Point point1, Point point2)
        {
            // A point is never adjacent to itself.
            if (point1 == point2)
            {
                return(false);
            }

            var pointDifference = point1 - point2;

            // A difference on both axes is a diagonal, which is rejected whatever the distance.
            if(pointDifference.X != 0 && pointDifference.Y != 0)
            {
                return(false);
            }

            if (pointDifference.X <= 1 && pointDifference.X >= -1 && pointDifference.Y <= 1 && pointDifference.Y >= -1)
            {
                return(true);
            }

            return(false);
        }

        public static Vector2 VectorFromDirection(float length, Direction direction)
        {
            // Cardinal directions scale by length along a single axis, and any direction not
            // listed here, such as None, yields Vector2.Zero.
            if (direction == Direction.West)
                return new Vector2(-length, 0f);
            if (direction == Direction.North)
                return new Vector2(0f, -length);
            if (direction == Direction.East)
                return new Vector2(length, 0f);
            if (direction == Direction.South)
                return new Vector2(0f, length);
            if (direction == Direction.Northwest)
                return new Vector2(-1f, -1f);
            if (direction == Direction.Northeast)
                return new Vector2(1f, -1f);
            if (direction == Direction.Southeast)
                return new Vector2(1f, 1f);
            if (direction == Direction.Southwest)
                return new Vector2(-1f, 1f);

            return Vector2.Zero;
        }

        /// <summary>
        /// Tries the exact edges of bounds first and consults boundsMargin only when the point lies
        /// on none of them, so an edge of bounds takes priority over an edge of the margin.
        /// </summary>
        public static Direction GetTileDirection(ref Point location, ref Rectangle bounds, ref Rectangle boundsMargin)
        {
            var direction = DirectionFromPointOnRectangle(ref location, ref bounds);
            
            if (direction == Direction.None)
            {
                direction = DirectionFromPointOnRectangle(ref location, ref boundsMargin);
            }

            return direction;

        }

        /// <summary>
        /// Corners are tested before plain edges, so a point lying on two edges reports the
        /// diagonal. With XNA's Right = X + Width and Bottom = Y + Height, the rectangle
        /// (0,0,10,10) gives Northeast for (10,0), West for (0,5) and None for (5,5).
        /// </summary>
        public static Direction DirectionFromPointOnRectangle(ref Point point, ref Rectangle rectangle)
        {
            if (point.X == rectangle.Left && point.Y == rectangle.Top)
                return Direction.Northwest;
            if (point.X == rectangle.Right && point.Y == rectangle.Top)
                return Direction.Northeast;
            if (point.X == rectangle.Right && point.Y == rectangle.Bottom)
                return Direction.Southeast;
            if (point.X == rectangle.Left && point.Y == rectangle.Bottom)
                return Direction.Southwest;
            if (point.X == rectangle.Left)
                return Direction.West;
            if (point.X == rectangle.Right)
                return Direction.East;
            if (point.Y == rectangle.Top)
                return Direction.North;
            if (point.Y == rectangle.Bottom)
                return Direction.South;

            return Direction.None;
        }

        /// <summary>
        /// Returns a unit grid offset, or Point.Zero for None and any other unlisted value.
        /// </summary>
        public static Point PointFromDirection(Direction direction)
        {
            if (direction == Direction.West)
                return new Point(-1, 0);
            if (direction == Direction.North)
                return new Point(0, -1);
            if (direction == Direction.East)
                return new Point(1, 0);
            if (direction == Direction.South)
                return new Point(0, 1);
            if (direction == Direction.Northwest)
                return new Point(-1, -1);
            if (direction == Direction.Northeast)
                return new Point(1, -1);
            if (direction == Direction.Southeast)
                return new Point(1, 1);
            if (direction == Direction.Southwest)
                return new Point(-1, 1);

            return Point.Zero;
        }

        /// <summary>
        /// Picks the dominant axis and never returns a diagonal. Ties go to the vertical axis, so
        /// (2,-2) gives North and (3,1) gives East.
        /// </summary>
        public static Direction DirectionFromPoint(Point point)
        {
            if (point == Point.Zero) return Direction.None;

            if (Math.Abs(point.X) > Math.Abs(point.Y))
            {
                if (point.X < 0)
                    return Direction.West;
                return Direction.East;
            }

            if (point.Y < 0)
                return Direction.North;

            return Direction.South;
        }

        /// <summary>
        /// Vertical movement takes precedence: going from (0,0) to (5,-1) gives (0,-1). Equal
        /// points fall through to (1,0).
        /// </summary>
        public static Point DirectedPointFromPoints(Point point1, Point point2)
        {
            if (point2.Y < point1.Y)
                return new Point(0, -1);
            if (point2.Y > point1.Y)
                return new Point(0, 1);
            if (point2.X < point1.X)
                return new Point(-1, 0);
            return new Point(1, 0);
        }

        /// <summary>
        /// DirectedPointFromPoints never returns zero, so this never yields None, and equal points
        /// give East.
        /// </summary>
        public static Direction DirectionFromPoints(Point point1, Point point2)
        {
            return DirectionFromPoint(DirectedPointFromPoints(point1, point2));
        }

        /// <summary>
        /// Both points lie inside the result, hence the +1. For example, (2,5) and (4,3) give X 2,
        /// Y 3, width 3 and height 3.
        /// </summary>
        public static Rectangle RectangleFromPoints(Point point1, Point point2)
        {
            return new Rectangle(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y), Math.Abs(point2.X - point1.X) + 1, Math.Abs(point2.Y - point1.Y) + 1);
        }

        /// <summary>
        /// Maps the direction to an orientation through DirectionUtilities, then defers to the
        /// Orientation overload.
        /// </summary>
        public static bool AreRectanglesColinear(ref Rectangle rectangle1, ref Rectangle rectangle2, Direction direction)
        {
            return AreRectanglesColinear(ref rectangle1, ref rectangle2, DirectionUtilities.GetOrientationFromDirection(direction));
        }

        /// <summary>
        /// Horizontal rectangles match when they span the same rows (equal Y and Height), and
        /// vertical ones when they span the same columns (equal X and Width). Any other orientation
        /// gives false.
        /// </summary>
        public static bool AreRectanglesColinear(ref Rectangle rectangle1, ref Rectangle rectangle2, Orientation orientation)
        {
            if (orientation == Orientation.Horizontal)
            {
                return (rectangle1.Y == rectangle2.Y && rectangle1.Height == rectangle2.Height);
            }

            return orientation == Orientation.Vertical && (rectangle1.X == rectangle2.X && rectangle1.Width == rectangle2.Width);
        }
        #endregion
    }
}
