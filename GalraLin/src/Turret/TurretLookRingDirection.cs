/*
 * Twelve turret look-ring directions, listed clockwise starting from North; North is the zero
 * default.
 */
namespace GalraLin.Turret
{
    public enum TurretLookRingDirection
    {
        North,
        NorthByNorthEast,
        EastByNorthEast,
        East,
        EastBySouthEast,
        SouthBySouthEast,
        South,
        SouthBySouthWest,
        WestBySouthWest,
        West,
        WestByNorthWest,
        NorthByNorthWest
    }
}
