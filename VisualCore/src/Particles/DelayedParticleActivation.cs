/*
 * Counts a delay down each frame; once it reaches zero, activates the stored particle definition
 * on the target and raises Activated.
 */
using Microsoft.Xna.Framework;
using System;

namespace VisualCore.Particles
{
    public class DelayedParticleActivation
    {
        public TimeSpan TimeUntilActivation { get; set; }

        public Positionable Target { get; set; }

        public ParticleDefinition ParticleDefiniton { get; set; }

        public ParticleKiller ParticleKiller { get; set; }

        public IParticleFactory ParticleFactory { get; set; }

        public event EventHandler<DelayedParticleActivation> Activated;

        public void Update(GameTime gameTime)
        {
            TimeUntilActivation = TimeUntilActivation - gameTime.ElapsedGameTime;

            // The check repeats on each call, so activation recurs until the caller stops updating
            // this object.
            if (TimeUntilActivation <= TimeSpan.Zero)
            {
                ParticleDefiniton.Activate(Target, ParticleFactory, this.ParticleKiller);
                Activated?.Invoke(this, this);
            }
        }
    }
}
