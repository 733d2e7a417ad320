/*
 * Particle settings: what happens when a particle's lifetime ends, how its size is computed over
 * time, and whether undo expires it or leaves it alone.
 */
namespace GalraLin
{
    public enum ParticleLifeTimeEndedAction
    {
        Expire,
        Drop
    }

    /// <summary>
    /// The Width and Height groups each hold seven variants in the same order. A Height value is
    /// therefore its Width counterpart plus seven; for example, WidthShrinkOverLifetime (2) pairs
    /// with HeightShrinkOverLifetime (9).
    /// </summary>
    public enum ParticleSizeFunction
    {
        Width,
        WidthGrowOverLifetime,
        WidthShrinkOverLifetime,
        WidthGrowThenShrinkOverLifetime,
        WidthHalfGrowThenShrinkOverLifeTime,
        WidthDoubleThenShrinkToNormalOverLifeTime,
        WidthNormalToDoubleBacktoNormalOverTime,
        Height,
        HeightGrowOverLifetime,
        HeightShrinkOverLifetime,
        HeightGrowThenShrinkOverLifetime,
        HeightHalfGrowThenShrinkOverLifeTime,
        HeightDoubleThenShrinkToNormalOverLifeTime,
        HeightNormalToDoubleBacktoNormalOverTime
    }

    public enum ParticleUndoBehavior
    {
        Ignore,
        Expire
    }

}
