/*
 * Surface states of an object: Landed, which is the zero default, then Submerging, Submerged and
 * Landing.
 */
namespace GalraLin
{
    public enum SurfaceStatus
    {
        Landed,
        Submerging,
        Submerged,
        Landing
    }
}
