/*
 * Extension methods turning a Direction into the horizontal and vertical justification on that
 * side, e.g. Northeast gives Right and Top.
 */
namespace GalraLin
{
  public static class JustificationUtilities
  {
    public static HorizontalJustification GetHorizontalJustificationFromDirection(
      this Direction direction)
    {
      switch (direction)
      {
        case Direction.East:
        case Direction.Northeast:
        case Direction.Southeast:
          return HorizontalJustification.Right;
        case Direction.West:
        case Direction.Northwest:
        case Direction.Southwest:
          return HorizontalJustification.Left;
      }

      // North, South and None land here.
      return HorizontalJustification.Center;
    }

    public static VerticalJustification GetVerticalJustificationFromDirection(
      this Direction direction)
    {
      switch (direction)
      {
        case Direction.North:
        case Direction.Northeast:
        case Direction.Northwest:
          return VerticalJustification.Top;
        case Direction.South:
        case Direction.Southeast:
          return VerticalJustification.Bottom;
      }

      // Only the three northern directions give Top; every other value, including East, West and
      // None, gives Bottom.
      return VerticalJustification.Bottom;
    }
  }
}
