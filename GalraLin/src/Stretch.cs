/*
 * Alignment enumerations: horizontal and vertical justification, each with its own Stretch option,
 * plus a None/Fill stretch mode.
 */
namespace GalraLin
{
    public enum HorizontalJustification
    {
        Left,
        Center,
        Right,
        Stretch
    }

    public enum Stretch
    {
        None,
        Fill
    }

    public enum VerticalJustification
    {
        Top,
        Center,
        Bottom,
        Stretch
    }
}
