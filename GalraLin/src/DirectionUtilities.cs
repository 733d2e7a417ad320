/*
 * Compass helpers for the Direction enum: clockwise stepping between cardinals, opposites, axis
 * and perpendicularity tests, orientation lookup, a per-direction integer lookup, and fixed
 * ordered lists of the cardinal and all directions. The lists are static fields wrapped once by
 * the static constructor into read-only views, so callers can read them but not change them.
 * Diagonals and Direction.None fall through to None or false in most helpers.
 */
namespace GalraLin
{
  using System.Collections.Generic;
  using System.Collections.ObjectModel;

  public static class DirectionUtilities
  {
    /// <summary>
    /// Steps one quarter turn clockwise: South to West, West to North, North to East, East to
    /// South; diagonals and None give None.
    /// </summary>
    public static Direction GetNextCardinalDirection(Direction direction)
    {
      switch (direction)
      {
        case Direction.South:
          return Direction.West;
        case Direction.West:
          return Direction.North;
        case Direction.North:
          return Direction.East;
        case Direction.East:
          return Direction.South;
      }

      return Direction.None;
    }

    /// <summary>
    /// Ordered North, East, South, West; set in the static constructor from _cardinalDirectionList.
    /// </summary>
    public static ReadOnlyCollection<Direction> CardinalDirections
    {
      get;
      private set;
    }

    /// <summary>
    /// Ordered None first, then clockwise from West round to Southwest.
    /// </summary>
    public static ReadOnlyCollection<Direction> Directions
    {
      get;
      private set;
    }

    /// <summary>
    /// Each listed Direction maps to a distinct integer, returned by GetDirectionHash.
    /// </summary>
    private static Dictionary<Direction, int> _directionHashes
      = new Dictionary<Direction, int>()
      {
        { Direction.None,       0 },
        { Direction.North,    100 },
        { Direction.Northeast, 200 },
        { Direction.East,      10 },
        { Direction.Southeast, 20 },
        { Direction.South,     1 },
        { Direction.Southwest, 2 },
        { Direction.West,     1000 },
        { Direction.Northwest, 2000 },
      };

    private static List<Direction> _cardinalDirectionList
      = new List<Direction>()
      {
        Direction.North,
        Direction.East,
        Direction.South,
        Direction.West,
      };

    private static List<Direction> _directionList
      = new List<Direction>()
      {
        Direction.None,
        Direction.West,
        Direction.Northwest,
        Direction.North,
        Direction.Northeast,
        Direction.East,
        Direction.Southeast,
        Direction.South,
        Direction.Southwest,
      };

    /// <summary>
    /// Reads through the dictionary indexer, so a Direction value missing from the table throws
    /// KeyNotFoundException.
    /// </summary>
    public static int GetDirectionHash(Direction direction)
    {
      return _directionHashes[direction];
    }

    /// <summary>
    /// Static field initializers run before this body, so both lists already exist when they are
    /// wrapped.
    /// </summary>
    static DirectionUtilities()
    {
      DirectionUtilities.Directions = new ReadOnlyCollection<Direction>(_directionList);
      DirectionUtilities.CardinalDirections
        = new ReadOnlyCollection<Direction>(_cardinalDirectionList);
    }

    /// <summary>
    /// Extension method; each of the eight compass points maps to its 180-degree opposite, and None
    /// or any other value gives None.
    /// </summary>
    public static Direction GetOppositeDirection(this Direction direction)
    {
      switch (direction)
      {
        case Direction.North:
          return Direction.South;
        case Direction.East:
          return Direction.West;
        case Direction.South:
          return Direction.North;
        case Direction.West:
          return Direction.East;
        case Direction.Northwest:
          return Direction.Southeast;
        case Direction.Northeast:
          return Direction.Southwest;
        case Direction.Southeast:
          return Direction.Northwest;
        case Direction.Southwest:
          return Direction.Northeast;
        default:
          return Direction.None;
      }
    }

    /// <summary>
    /// True only for one east/west argument and one north/south argument, e.g. (North, East); two
    /// on the same axis, diagonals or None give false.
    /// </summary>
    public static bool ArePerpendicular(Direction direction1, Direction direction2)
    {
      if ((IsHorizontalDirection(direction1) && IsVerticalDirection(direction2))
        || (IsVerticalDirection(direction1) && IsHorizontalDirection(direction2)))
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    public static bool IsHorizontalDirection(Direction direction)
    {
      if ((direction == Direction.East) || (direction == Direction.West))
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    public static bool IsVerticalDirection(Direction direction)
    {
      if ((direction == Direction.North) || (direction == Direction.South))
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Diagonals and None give Orientation.None.
    /// </summary>
    public static Orientation GetOrientationFromDirection(Direction direction)
    {
      switch (direction)
      {
        case Direction.North:
        case Direction.South:
          return Orientation.Vertical;
        case Direction.East:
        case Direction.West:
          return Orientation.Horizontal;
      }

      return Orientation.None;
    }
  }
}
