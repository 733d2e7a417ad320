/*
 * Particle motion kinds: Static is the zero default, followed by Jump and Bounce.
 */
namespace GalraLin.Kinds
{
    public enum ParticleKind
    {
        Static,
        Jump,
        Bounce
    }
}
