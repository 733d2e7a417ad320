/*
 * Heat levels in rising order from None to Lethal, so the values compare numerically.
 */
namespace GalraLin
{
    public enum HeatLevel
    {
        None,
        Warm,
        Hot,
        VeryHot,
        Lethal
    }
}
