/*
 * Keeps a set of particles so they can all be expired together. Add expires a particle at once
 * while the killer is locked or in the middle of Kill; otherwise it records the particle and
 * listens for its expiry so the list drops it.
 */
using System;
using System.Collections.Generic;

namespace VisualCore.Particles
{
	//This class is to avoid things getting added to the camera when we want them to get killed
	public class ParticleKiller : IDisposable
	{
		private List<PaintableParticle> _particles = new List<PaintableParticle>();
		private bool _isKilling;

		public int Count
		{
			get
			{
				return _particles.Count;
			}
		}

		public bool IsLocked
		{
			get;
			set;
		}

		public void Add(PaintableParticle particle)
		{
			if(IsLocked || _isKilling)
			{
				particle.Expire();
			}
			else
			{
				_particles.Add(particle);
				particle.Expired += Particle_Expired;
			}
		}

		private void Particle_Expired(object sender, EventArgs e)
		{
			if(!_isKilling)
				_particles.Remove(sender as PaintableParticle);
		}

		public void Kill()
		{
			// With this flag set, any Add reached during the loop expires its particle at once, so
			// the list being indexed never grows, and Particle_Expired leaves the list alone.
			_isKilling = true;
			for (int a = 0; a < _particles.Count; a++)
			{
				_particles[a].Expired -= Particle_Expired;
				_particles[a].Expire();
			}
			_isKilling = false;
			_particles.Clear();
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose only detaches the expiry handlers and drops the list; unlike Kill, it never
		/// expires the particles.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(_particles != null)
				{
					for (int a = 0; a < _particles.Count; a++)
					{
						_particles[a].Expired -= Particle_Expired;
					}
					_particles.Clear();
					_particles = null;
				}
			}
		}
		#endregion
	}
}
