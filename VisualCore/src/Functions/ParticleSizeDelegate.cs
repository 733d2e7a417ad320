/*
 * Signature for computing an integer size from a paintable particle.
 */
using VisualCore.Particles;

namespace VisualCore.Functions
{
    public delegate int ParticleSizeDelegate(PaintableParticle particle);
}
