/*
 * Holds a visual definition and one current animation instance, and re-raises that instance's
 * change and end notifications as this manager's own AnimationChanged and AnimationEnded events.
 * Load(VisualDefinition) must come first; SetToAnimation and CueAnimation then look up a cue, pick
 * a random animation definition, create an instance and move the event handlers onto it. Update
 * advances the current instance with the paint context, and VisualSource exposes its current
 * frame. Particle and event-response cues are passed to the definition's event table or straight
 * to ParticleCuedEventArgs.Raise. Dispose unhooks the handlers and drops the instance.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using GalraLin;
using VisualCore.Animation;
using VisualCore.Definitions;
using VisualCore.Particles;

namespace VisualCore
{
    public class VisualManager : IDisposable
    {
        public VisualDefinition VisualDefinition { get; private set; }
        public event EventHandler AnimationChanged;
        public event EventHandler<AnimationEndedEventArgs> AnimationEnded;
        public event EventHandler Loaded;

        /// <summary>
        /// Defines the current animation to play.
        /// </summary>
        public AnimationInstance CurrentAnimation { get; private set; }

        /// <summary>
        /// Yields null until an animation has been set, and again after Dispose.
        /// </summary>
        public IVisualSource VisualSource
        {
            get
            {
                if (CurrentAnimation == null)
                {
                    return null;
                }
                return CurrentAnimation.CurrentFrame;
            }
        }


        public PaintableBase Context { get; private set; }
        public VisualManager(PaintableBase context)
        {
            Context = context;
        }

        /// <summary>
        /// Requires a loaded definition; the cues returned are the lookup keys SetToAnimation and
        /// GetAnimation search.
        /// </summary>
        public IEnumerable<Cue> GetAnimationCues()
        {
            return VisualDefinition.Animations.Keys;
        }

        public void Update(GameTime gameTime)
        {
            if (CurrentAnimation != null)
            {
                CurrentAnimation.Update(gameTime, Context);
            }
        }

        /// <summary>
        /// Copies another manager's playback state as a fresh instance of the same definition,
        /// moved to the same time. The other manager must have a current animation. Its
        /// VisualDefinition is not copied, so later cues still resolve against this manager's own
        /// definition.
        /// </summary>
        public void Load(VisualManager other)
        {
            if (CurrentAnimation != null)
            {
                CurrentAnimation.Changed -= CurrentAnimation_Changed;
                CurrentAnimation.Ended -= CurrentAnimation_Ended;
            }
            CurrentAnimation = other.CurrentAnimation.Definition.GetInstance();
            CurrentAnimation.SetToTime(other.CurrentAnimation.CurrentAnimationTime);
            CurrentAnimation.Changed += CurrentAnimation_Changed;
            CurrentAnimation.Ended += CurrentAnimation_Ended;
            AnimationChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Replaces the definition but keeps the current instance, which only Changed is unhooked
        /// from. Only the next SetToAnimation draws from the new definition.
        /// </summary>
        public void Load(VisualDefinition visualDefinition)
        {
            VisualDefinition = visualDefinition;
            if (CurrentAnimation != null)
            {
                CurrentAnimation.Changed -= CurrentAnimation_Changed;
            }
            Loaded?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// For example, if (Walk, Left) has no entry but (Walk, None) does, the undirected
        /// collection is used. Each call picks at random, so repeated calls with one cue may yield
        /// different definitions.
        /// </summary>
        public void SetToAnimation(Cue cue, bool resetAnimation = true)
        {
            if (VisualDefinition == null) { return; }
            // With resetAnimation false, asking for the cue already playing keeps the running
            // instance and its position.
            if (!resetAnimation) { if (CurrentAnimation != null) { if (CurrentAnimation.Definition.Cue.Equals(cue)) { return; } } }
            RandomCollection<AnimationDefinition> animationDefinitionCollection = null;
            // If neither the exact cue nor its undirected (None) fallback exists, the collection
            // stays null and the current animation is left untouched.
            if (!VisualDefinition.Animations.TryGetValue(cue, out animationDefinitionCollection))
            {
                //// If we didn't find the animation for the cue with a specific direction, try falling
                //// back to the undirected (None).
                if (cue.Direction != Direction.None)
                {
                    VisualDefinition.Animations.TryGetValue(
                        new Cue(cue.Category, Direction.None),
                        out animationDefinitionCollection);
                }
            }
            
            if (animationDefinitionCollection != null)
            {
                if (CurrentAnimation != null)
                {
                    CurrentAnimation.Changed -= CurrentAnimation_Changed;
                    CurrentAnimation.Ended -= CurrentAnimation_Ended;
                }
                // The old instance's handlers were removed first, so it can no longer raise events
                // through this manager.
                CurrentAnimation = animationDefinitionCollection.GetRandom().GetInstance();
                CurrentAnimation.Changed += CurrentAnimation_Changed;
                CurrentAnimation.Ended += CurrentAnimation_Ended;
                AnimationChanged?.Invoke(this, EventArgs.Empty);

                if (resetAnimation)
                {
                    // If we are getting a new animation of the same category, reset it.
                    if (CurrentAnimation.Definition.Cue.Category == cue.Category)
                    {
                        CurrentAnimation.Reset();
                    }
                }
            }
        }

        /// <summary>
        /// One static instance shared by every manager. Its fields are overwritten on each end
        /// notification, so subscribers should copy what they need inside the handler.
        /// </summary>
        private static AnimationEndedEventArgs _animationEndedEventArgs = new AnimationEndedEventArgs();
        /// <summary>
        /// Keeps the current category and only switches direction, without reset. Requires a
        /// current animation.
        /// </summary>
        public void CueAnimation(Direction direction)
        {
            if (CurrentAnimation.Definition.Cue.Direction != direction)
            {
                CueAnimation(new Cue(CurrentAnimation.Definition.Cue.Category, direction), false);
            }
        }
        public void CueAnimation(Cue cue, bool resetAnimation)
        {
            SetToAnimation(cue, resetAnimation);
            if (CurrentAnimation != null)
            {
                //// Only restart the animation if we are explicitly supposed to, or the category is changing.
                if (CurrentAnimation.Definition.Cue.Category == cue.Category && !CurrentAnimation.IsStarted | resetAnimation)
                {
                    CurrentAnimation.Start(Context);
                }
            }
        }

        public void CueParticle(GameEvent gameEvent, PaintableBase target, ParticleKiller particleKiller = null)
        {
            // Builds the cue from the game event and never suppresses sound.
            VisualDefinition.Events.Cue(new Cue(gameEvent), target, false, particleKiller);
        }

        public void CueEventResponse(Cue cue, PaintableBase target, bool suppressSound, ParticleKiller particleKiller = null)
        {
            VisualDefinition.Events.Cue(cue, target, suppressSound, particleKiller);
        }

        public void CueParticle(ParticleDefinition particleDefinition, Cue cue, PaintableBase target, ParticleKiller particleKiller = null)
        {
            // Skips the definition's event table and raises the given particle definition directly
            // as a one-item list.
            ParticleCuedEventArgs.Raise(target, cue, new List<ParticleDefinition>() { particleDefinition }, particleKiller);
        }



        /// <summary>
        /// Gets a new instance of an Animation that matches the given Cue.
        /// </summary>
        public AnimationInstance GetAnimation(Cue cue)
        {
            RandomCollection<AnimationDefinition> animations = null;
            VisualDefinition.Animations.TryGetValue(cue, out animations);
            // Unlike SetToAnimation there is no undirected fallback: an unknown cue leaves
            // this null and the call throws.
            return animations.GetRandom().GetInstance();
        }


        public void ResetCurrentAnimation()
        {
            if (CurrentAnimation != null)
            {
                CurrentAnimation.Reset();
            }
        }

        private void OnCurrentAnimationChanged()
        {
            AnimationChanged?.Invoke(this, EventArgs.Empty);
        }

        private void CurrentAnimation_Ended(object sender, EventArgs e)
        {
            // Reads CurrentAnimation at the moment of ending rather than the sender.
            _animationEndedEventArgs.Animation = CurrentAnimation;
            _animationEndedEventArgs.Cue = CurrentAnimation.Definition.Cue;
            AnimationEnded?.Invoke(this, _animationEndedEventArgs);
        }

        private void CurrentAnimation_Changed(object sender, EventArgs e)
        {
            OnCurrentAnimationChanged();
        }

        #region [ IDisposable ]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unregisters callbacks for disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (CurrentAnimation != null)
                {
                    CurrentAnimation.Changed -= CurrentAnimation_Changed;
                    CurrentAnimation.Ended -= CurrentAnimation_Ended;
                }
                // After this, Update does nothing and SetToAnimation or Load(VisualManager) can
                // attach a new instance.
                CurrentAnimation = null;
            }
        }
        #endregion
    }
}
