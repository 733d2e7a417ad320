/*
 * Publishes a particle-spawn request through the event aggregator. It uses one shared instance:
 * Raise overwrites its fields and publishes it, so subscribers must read the values while handling
 * the event, before the next Raise replaces them.
 */
using System.Collections.Generic;
using GalraLin;
using GalraLin.Events;
using VisualCore.Events;

namespace VisualCore.Particles
{
    public class ParticleCuedEventArgs
    {
        private static ParticleCuedEventArgs s_instance = new ParticleCuedEventArgs();
        public static ParticleCuedEventArgs Instance => s_instance;

        public Positionable Target { get; set; }
        /// <summary>
        /// Write-only: the cue is stored in a private field with no public getter.
        /// </summary>
        public Cue TargetCue { set => _targetCue = value; }
        public IEnumerable<ParticleDefinition> ParticleDefinitions { get; set; }
        public ParticleKiller ParticleKiller { get; set; }
        private Cue _targetCue;

        /// <summary>
        /// The particle killer defaults to null, so a request without one publishes null in that
        /// slot.
        /// </summary>
        public static void Raise(Positionable target, Cue targetCue, IEnumerable<ParticleDefinition> particleDefinitions, ParticleKiller particleKiller = null)
        {
            s_instance.Target = target;
            s_instance.TargetCue = targetCue;
            s_instance.ParticleDefinitions = particleDefinitions;
            s_instance.ParticleKiller = particleKiller;
            EventAggregator.Publish(s_instance);
        }
    }
}
