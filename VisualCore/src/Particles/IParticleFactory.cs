/*
 * Contract for creating a paintable particle from a name.
 */
namespace VisualCore.Particles
{
    public interface IParticleFactory
    {
        PaintableParticle CreateNewParticle(string name);
    }
}
