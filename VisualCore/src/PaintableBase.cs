/*
 * Base for drawable objects that hold a VisualManager, pass it definitions and per-frame updates,
 * and route cues to it. Each cue drives both an animation and an event response on the manager and
 * then raises Cued. The overload with a target and location also raises a tile cue event.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using System;
using VisualCore.Definitions;

namespace VisualCore
{
    public abstract class PaintableBase : Positionable, IDisposable
    {
        /// <summary>
        /// Shared by all subclasses: each constructor takes its value and then increments it, so
        /// IDs run 0, 1, 2 in creation order.
        /// </summary>
        private static int _id;
        private SortLayer _sortLayer;

        public Color? Tint { get; set; }

        public string Name { get; protected set; }
        public VisualManager VisualManager { get; private set; }
        /// <summary>
        /// Size follows the current visual source's rectangle unless a subclass overrides it.
        /// </summary>
        public virtual int Width => this.VisualManager.VisualSource.SourceRectangle.Width;
        public virtual int Height => this.VisualManager.VisualSource.SourceRectangle.Height;

        public bool SuppressSounds { get; set; }

        public SortLayer SortLayer
        {
            get => _sortLayer;
            set
            {
                // Setting the same layer again raises no sort-position notification.
                if (_sortLayer != value)
                {
                    _sortLayer = value;
                    RaiseSortPositionChanged();
                }
            }
        }

        public int ID { get; private set; }

        public event EventHandler<Cue> Cued;

        public PaintableBase()
        {
            ID = _id++;
            this.VisualManager = new VisualManager(this);
        }

        public virtual void LoadFromDefinition(VisualDefinition definition)
        {
            // The layer is applied before the manager loads the definition.
            SortLayer = definition.SortLayer;
            this.VisualManager.Load(definition);
        }

        public Color GetTint()
        {
            // White leaves the drawn texture unchanged, so an unset tint means no tint.
            if (!Tint.HasValue) return Color.White;
            return Tint.Value;
        }

        public virtual void Update(GameTime gameTime)
        {
            this.VisualManager.Update(gameTime);
        }

        public void Cue(Cue cue, bool resetAnimation = true)
        {
            this.VisualManager.CueAnimation(cue, resetAnimation);
            // No particle killer is passed for a plain cue.
            this.VisualManager.CueEventResponse(cue, this, this.SuppressSounds, null);

            Cued?.Invoke(this, cue);
        }

        public void Cue(Cue cue, PaintableBase target, Point location, bool resetAnimation = true, Particles.ParticleKiller particleKiller = null)
            => Cue(cue, cue, cue, target, location, resetAnimation, particleKiller);

        public void Cue(Cue animationCue, Cue particleCue, Cue tileCue, PaintableBase target, Point location, bool resetAnimation = true, Particles.ParticleKiller particleKiller = null)
        {
            // With resetAnimation false and the current animation already on animationCue, the
            // call returns early: no event response, no Cued event and no tile cue.
            if (!resetAnimation)
            {
                if (this.VisualManager.CurrentAnimation.Definition.Cue.Equals(animationCue))
                {
                    return;
                }
            }

            this.VisualManager.CueEventResponse(particleCue, this, this.SuppressSounds, particleKiller);
            this.VisualManager.CueAnimation(animationCue, resetAnimation);
            
            Cued?.Invoke(this, animationCue);
            
            // Invoke the tile graphics change cue.
            Events.TileCueEventArgs.Raise(tileCue, target, location, SuppressSounds, particleKiller);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null check makes a second Dispose call do nothing.
                if (this.VisualManager != null)
                {
                    this.VisualManager.Dispose();
                    this.VisualManager = null;
                }
            }
        }
    }
}
