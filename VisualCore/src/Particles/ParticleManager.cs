/*
 * Creates and pools particles for one VisualLayer and schedules their repeats. A cue for a target
 * on this layer activates each definition once, then queues DelayedParticleActivation objects with
 * growing delays. Update advances those objects, and the ones that fire report through Activated
 * into the activated list; after the update loop they move to a dead pool for reuse. Expired
 * particles move from the live list to a stack that CreateNewParticle pops before it builds new
 * ones. Undo events drop waiting repeats whose definition says Expire.
 */
using System;
using System.Collections.Generic;
using GalraLin;
using GalraLin.Events;
using Microsoft.Xna.Framework;
using VisualCore.Events;
using World.Undo;

namespace VisualCore.Particles
{
	public class ParticleManager : IParticleFactory, IDisposable
	{
		private List<PaintableParticle> _particles = new List<PaintableParticle>();
		private Stack<PaintableParticle> _deadParticles = new Stack<PaintableParticle>();

		/// <summary>
		/// Waiting repeats; Update advances each of these in turn.
		/// </summary>
		private List<DelayedParticleActivation> _livingDelayedParticleActivations = new List<DelayedParticleActivation>();
		private List<DelayedParticleActivation> _deadDelayedParticleActivations = new List<DelayedParticleActivation>();
		private List<DelayedParticleActivation> _activatedDelayedParticleActivations = new List<DelayedParticleActivation>();

		private bool _isListeningForParticleCues;

		public VisualLayer VisualLayer
		{
			get;
			private set;
		}

		/// <summary>
		/// Subscribes or unsubscribes only when the value changes, so repeated sets never add a
		/// second handler.
		/// </summary>
		public bool IsListeningForParticleCues
		{
			set
			{
				if(_isListeningForParticleCues != value)
				{
					_isListeningForParticleCues = value;
					if(value)
						EventAggregator.Subscribe<ParticleCuedEventArgs>(ParticleCued);
					else
						EventAggregator.Unsubscribe<ParticleCuedEventArgs>(ParticleCued);
				}
			}
		}

		public ParticleManager(VisualLayer visualLayer)
		{
			VisualLayer = visualLayer;
			IsListeningForParticleCues = true;
			EventAggregator.Subscribe<UndoingEventArgs>(Undoing);
		}

		/// <summary>
		/// Moves every pending and fired activation to the dead pool without firing it, and expires
		/// live particles so their handler pools them for reuse.
		/// </summary>
		public void Recycle()
		{
			// Backwards, since each expiring particle leaves the list through Particle_Expired.
			for (int a = _particles.Count - 1; a >= 0; a--)
			{
				if(!_particles[a].IsExpired)
					_particles[a].Expire();
			}
			// Catches any entries that the expiry handler did not remove.
			_particles.Clear();

			for (int a = 0; a < _livingDelayedParticleActivations.Count; a++)
			{
				_deadDelayedParticleActivations.Add(_livingDelayedParticleActivations[a]);
			}
			for (int a = 0; a < _activatedDelayedParticleActivations.Count; a++)
			{
				_deadDelayedParticleActivations.Add(_activatedDelayedParticleActivations[a]);
			}

			_livingDelayedParticleActivations.Clear();
			_activatedDelayedParticleActivations.Clear();
		}

		/// <summary>
		/// Destroys all particles
		/// </summary>
		public void Clear()
		{
			// The handler is detached before Expire, so cleared particles are disposed instead of
			// pooled. Both collections end up empty, and the next CreateNewParticle builds a fresh
			// particle.
			foreach (PaintableParticle particle in _particles)
			{
				particle.Expired -= Particle_Expired;
				particle.Expire();
				particle.Dispose();
			}
			_particles.Clear();
			_deadParticles.Clear();
		}

		public void ParticleCued(ParticleCuedEventArgs e)
		{
			// Cues with no target, or for a target on another layer, are ignored.
			if(e.Target == null || e.Target.VisualLayer != VisualLayer)
				return;
			foreach (ParticleDefinition particleDefinition in e.ParticleDefinitions)
			{
				if(particleDefinition == null)
					continue;
				particleDefinition.Activate(e.Target, this, e.ParticleKiller);
				int repeatCount = particleDefinition.RepeatCount.GetValue();
				TimeSpan timeAccumulator = TimeSpan.Zero;
				// Delays accumulate: with RepeatCount 3 and TimeTilRepeat giving 0.5s each time,
				// repeats wait 0.5s, 1.0s and 1.5s after the immediate activation.
				for (int a = 0; a < repeatCount; a++)
				{
					timeAccumulator += particleDefinition.TimeTilRepeat.GetValue();
					DelayedParticleActivation delayedParticleActivation = GetDelayedParticleActivation();
					delayedParticleActivation.Target = e.Target;
					delayedParticleActivation.ParticleFactory = this;
					delayedParticleActivation.ParticleDefiniton = particleDefinition;
					delayedParticleActivation.ParticleKiller = e.ParticleKiller;
					delayedParticleActivation.TimeUntilActivation = timeAccumulator;
					_livingDelayedParticleActivations.Add(delayedParticleActivation);
				}
			}
		}

		public PaintableParticle CreateNewParticle(string name)
		{
			PaintableParticle particle = null;
			if (_deadParticles.Count > 0)
			{
				// A pooled particle keeps the Expired handler it got when created, so only a load
				// request is raised, not a creation event.
				particle = _deadParticles.Pop();
				particle.Recycle();
				particle.SetName(name);
				PaintableObjectRequestsLoadEventArgs.Raise(particle);
			}
			else
			{
				particle = new PaintableParticle(name, VisualLayer);
				particle.Expired += Particle_Expired;
				PaintableCollectionObjectCreatedEventArgs.Raise(particle, false, null);
			}

			_particles.Add(particle);
			return particle;
		}

		public void Update(GameTime gameTime)
		{
			for (int a = 0; a < _livingDelayedParticleActivations.Count; a++)
			{
				_livingDelayedParticleActivations[a].Update(gameTime);
			}
			// Activations that fired are only collected in the activated list. They leave the
			// living list here, after the update loop, so that list is never changed while indexed.
			for (int a = 0; a < _activatedDelayedParticleActivations.Count; a++)
			{
				_livingDelayedParticleActivations.Remove(_activatedDelayedParticleActivations[a]);
				_deadDelayedParticleActivations.Add(_activatedDelayedParticleActivations[a]);
			}

			_activatedDelayedParticleActivations.Clear();
		}

		private void Undoing(UndoingEventArgs e)
		{
			// The loop runs backwards because RemoveAt shifts the later entries down.
			for (int a = _livingDelayedParticleActivations.Count - 1; a >= 0; a--)
			{
				// Waiting repeats leave the living list here, so the next Update can't fire them,
				// and go to the dead pool once.
				if(_livingDelayedParticleActivations[a].ParticleDefiniton.ParticleUndoBehavior == ParticleUndoBehavior.Expire)
				{
					_deadDelayedParticleActivations.Add(_livingDelayedParticleActivations[a]);
					_livingDelayedParticleActivations.RemoveAt(a);
				}
			}
		}

		private DelayedParticleActivation GetDelayedParticleActivation()
		{
			DelayedParticleActivation delayedParticleActivation;
			if(_deadDelayedParticleActivations.Count > 0)
			{
				// Takes from the front of the dead list.
				delayedParticleActivation = _deadDelayedParticleActivations[0];
				_deadDelayedParticleActivations.RemoveAt(0);
			}
			else
			{
				delayedParticleActivation = new DelayedParticleActivation();
				// The handler is attached once, at creation, and pooled activations keep it.
				delayedParticleActivation.Activated += DelayedParticleActivation_Activated;
			}
			return delayedParticleActivation;
		}

		private void ClearAllActivationListeners()
		{
			ClearActivationListeners(_livingDelayedParticleActivations);
			ClearActivationListeners(_deadDelayedParticleActivations);
			ClearActivationListeners(_activatedDelayedParticleActivations);
		}

		private void ClearActivationListeners(List<DelayedParticleActivation> delayedParticleActivationList)
		{
			for (int a = 0; a < delayedParticleActivationList.Count; a++)
			{
				delayedParticleActivationList[a].Activated -= DelayedParticleActivation_Activated;
			}
		}

		private void DelayedParticleActivation_Activated(object sender, DelayedParticleActivation delayedParticleActivation)
		{
			_activatedDelayedParticleActivations.Add(delayedParticleActivation);
		}

		private void Particle_Expired(object sender, EventArgs e)
		{
			PaintableParticle particle = (PaintableParticle)sender;
			_particles.Remove(particle);
			// The expired particle goes on top of the stack, so it is the next one
			// CreateNewParticle reuses.
			_deadParticles.Push(particle);
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Undo is unsubscribed on every call. The rest runs only while _particles is
				// non-null: it clears particles, detaches activation handlers, empties the lists,
				// and finally stops cue listening through the setter.
				EventAggregator.Unsubscribe<UndoingEventArgs>(Undoing);
				if(_particles != null)
				{
					Clear();
					_particles = null;
					ClearAllActivationListeners();
					_livingDelayedParticleActivations.Clear();
					_deadDelayedParticleActivations.Clear();
					_activatedDelayedParticleActivations.Clear();
					IsListeningForParticleCues = false;
				}
			}
		}
		#endregion
	}
}
