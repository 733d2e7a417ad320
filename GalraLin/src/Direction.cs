/*
 * Eight compass directions in clockwise order starting at North, with None as the zero default.
 */
namespace GalraLin
{
    public enum Direction
    {
        None,
        North,
        Northeast,
        East,
        Southeast,
        South,
        Southwest,
        West,
        Northwest
    }
}
