/*
 * Turret enumerations: stationary or wheeled bases, target sight states and spin direction. The
 * base kind sits in the root namespace, and the rest sit in GalraLin.Turret.
 */
namespace GalraLin
{
    public enum TurretBaseKind
    {
        Stationary,
        Wheeled
    }
}

namespace GalraLin.Turret
{
    public enum TargetSightState
    {
        Sighted,
        OneTileAway,
        NotSeen,
        Reloading
    }

    public enum TurretSpinDirection
    {
        Clockwise,
        Counterclockwise
    }
}
