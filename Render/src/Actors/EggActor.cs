/*
 * Shows an egg: it picks a random colour when built, keeps a shadow particle under itself, and
 * turns the egg's game events into animation cues. Nested, hatching and hatched events from the
 * egg, plus player destruction broadcast through the aggregator, cue the nesting, cracking, crying
 * or horrified animations. While idle, crying-started or horrified, Update runs a countdown that
 * leads into crying, and OnAnimationEnded returns the egg to idle after a crying animation. The
 * shadow's particles are tied to a ParticleKiller, which is killed when the egg nests, is eaten,
 * is destroyed or is recycled. Sort modifier changes caused by nesting are saved and restored with
 * undo.
 */
using GalraLin;
using GalraLin.Events;
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using VisualCore;
using VisualCore.Animation;
using VisualCore.Events;
using VisualCore.Particles;
using World.Elements;
using World.Elements.Events;
using World.Elements.Player;

namespace Render.Actors
{
    public class EggActor : ObjectiveActor
    {
        #region Colors

        /// <summary>
        /// Shared pool of animation set names; each new EggActor takes a random one as its base
        /// name.
        /// </summary>
        static RandomCollection<string> EggColors;

        #endregion

        #region Egg

        public Egg Egg { get; private set; }

        #endregion

        #region Hatched Egg Time

        /// <summary>
        /// Countdown driven by Update; it is reloaded from the field that matches the animation
        /// being entered.
        /// </summary>
        TimeSpan _hatchedEggTimeLeft;
        /// <summary>
        /// 2 seconds of idle after a crying animation ends before crying starts again.
        /// </summary>
        TimeSpan _cryingTime = new TimeSpan(0, 0, 0, 0, 2000);
        /// <summary>
        /// 5 seconds of the crying-started animation before full crying is cued.
        /// </summary>
        TimeSpan _timeTilCry = new TimeSpan(0, 0, 0, 0, 5000);
        /// <summary>
        /// 5 seconds of the horrified animation before full crying is cued.
        /// </summary>
        TimeSpan _horrifiedTime = new TimeSpan(0, 0, 0, 0, 5000);

        #endregion

        #region Egg Shadow

        /// <summary>
        /// Collects the particles from each ShadowCast cue and from StartEat's cracking cue, so
        /// Kill removes them together.
        /// </summary>
        ParticleKiller _eggShadowKiller = new ParticleKiller();

        #endregion

        #region Constructor

        static EggActor()
        {
            EggColors = new RandomCollection<string>();
            EggColors.Add("EggRed");
            EggColors.Add("EggYellow");
            EggColors.Add("EggGreen");
            EggColors.Add("EggPurple");
            EggColors.Add("EggPink");
        }
        public EggActor(Egg egg) :
            base(egg, EggColors.GetRandom())
        {
            Egg = egg;
            Egg.Nested += Egg_Nested;
            Egg.Hatching += Egg_Hatching;
            Egg.Hatched += Egg_Hatched;
            EventAggregator.Subscribe<PlayerDestroyedEventArgs>(PlayerDestroyed);
        }

        #endregion

        public override void OnRecycled()
        {
            base.OnRecycled();

            // Clears the shadow and the timer left over from this actor's previous use.
            _eggShadowKiller.Kill();
            _hatchedEggTimeLeft = TimeSpan.Zero;
        }

        public void StartEat()
        {
            Cue(new Cue(GameEvent.Cracking), this, Element.MapLocation, true, _eggShadowKiller);
        }

        public void Eat()
        {
            _eggShadowKiller.Kill();
            Cue(new Cue(GameEvent.Hatched), this, Element.MapLocation, true);
        }

        #region Overrides

        protected override void OnElementDestroyed(DestroyedEventArgs e)
        {
            _eggShadowKiller.Kill();
            base.OnElementDestroyed(e);
        }

        protected override void OnBounced()
        {
            base.OnBounced();

            // Recasts the shadow only when none is live, so repeated bounces don't stack shadows.
            if (_eggShadowKiller.Count == 0)
            {
                Cue(new Cue(GameEvent.ShadowCast), this, Element.MapLocation, true, _eggShadowKiller);
            }
        }
        public override void Update(GameTime gameTime)
        {
            // Cycle example: after crying ends the timer holds 2 s; after 2 s of idle,
            // CryingStarted is cued and the timer is reloaded with 5 s; 5 s later Crying is cued;
            // when Crying ends, OnAnimationEnded goes back to idle with 2 s.
            if (VisualManager.CurrentAnimation.Definition.Cue.Category == GameEvent.Idle)
            {
                _hatchedEggTimeLeft -= gameTime.ElapsedGameTime;
                if (_hatchedEggTimeLeft <= TimeSpan.Zero)
                {
                    VisualManager.CueAnimation(new Cue(GameEvent.CryingStarted), true);
                    _hatchedEggTimeLeft = _timeTilCry;
                }
            }
            else if (VisualManager.CurrentAnimation.Definition.Cue.Category == GameEvent.CryingStarted || VisualManager.CurrentAnimation.Definition.Cue.Category == GameEvent.Horrified)
            {
                _hatchedEggTimeLeft -= gameTime.ElapsedGameTime;
                if (_hatchedEggTimeLeft <= TimeSpan.Zero)
                {
                    VisualManager.CueAnimation(new Cue(GameEvent.Crying), true);
                }
            }

            base.Update(gameTime);
        }
        #endregion

        public override void OnActivated()
        {
            base.OnActivated();
            Invalidate();
            Cue(new Cue(GameEvent.Idle), this, Element.MapLocation, true);
            Cue(new Cue(GameEvent.ShadowCast), this, Element.MapLocation, true, _eggShadowKiller);
        }

        protected override void OnAnimationEnded(AnimationEndedEventArgs e)
        {
            // Only the end of Crying is handled here; every other animation end goes to the base
            // class.
            if (VisualManager.CurrentAnimation.Definition.Cue.Category == GameEvent.Crying)
            {
                Cue(new Cue(GameEvent.Idle), this, Element.MapLocation, true);
                _hatchedEggTimeLeft = _cryingTime;
            }
            else
            {
                base.OnAnimationEnded(e);
            }
        }

        #region Events

        protected override void OnElementMovingStarted(ElementMovingStartedEventArgs e)
        {
            // When moving into a nest, the egg drops one sort layer below and hops in place
            // instead of taking the base move handling.
            if (e.MovingToTile.Elements.OfType<Nest>().Count() > 0)
            {
                SortModifier = -1;
                Hop(Direction.None);
            }
            else
            {
                base.OnElementMovingStarted(e);
            }
        }

        void Egg_Nested(object sender, EventArgs e)
        {
            _eggShadowKiller.Kill();
            Cue(new Cue(GameEvent.Nested), this, Element.MapLocation, true);
        }
        void Egg_Hatching(object sender, int e)
        {
            // The hatching interval reported by the egg selects a level-specific hatching event,
            // which plays before the cracking cue.
            GameEvent gameEvent = HatchingIntervalToHatchingLevelEvent.HatchingEventFromHatchingInterval(e);

            Cue(new Cue(gameEvent), this, Element.MapLocation, true);
            Cue(new Cue(GameEvent.Cracking), this, Element.MapLocation, true);
        }
        void Egg_Hatched(object sender, EventArgs e)
        {
            Cue(new Cue(GameEvent.CryingStarted), this, Element.MapLocation, true);
            Cue(new Cue(GameEvent.Crying), this, Element.MapLocation, true);
        }

        void PlayerDestroyed(PlayerDestroyedEventArgs e)
        {
            // Only hatched eggs react; the horrified animation gets 5 seconds before Update cues
            // crying.
            if (Egg.IsHatched)
            {
                Cue(new Cue(GameEvent.Horrified), this, Element.MapLocation, true);
                _hatchedEggTimeLeft = _horrifiedTime;
            }
        }
        #endregion

        #region Undo/Redo

        protected override void OnUndoing()
        {
            // SortModifier is kept under its own key because entering a nest changes it to -1.
            SortModifier = UndoStateManager.Undo<int>("SortModifier");
            base.OnUndoing();
        }

        protected override void OnUndoStateRequested()
        {
            UndoStateManager.AddUndoState<int>(SortModifier, "SortModifier");
            base.OnUndoStateRequested();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (_eggShadowKiller != null)
                {
                    _eggShadowKiller.Dispose();
                    _eggShadowKiller = null;
                }

                // A non-null Egg marks live subscriptions; clearing it means a repeated dispose
                // skips the unhooking.
                if (Egg != null)
                {
                    EventAggregator.Unsubscribe<PlayerDestroyedEventArgs>(PlayerDestroyed);
                    Egg.Nested -= Egg_Nested;
                    Egg.Hatching -= Egg_Hatching;
                    Egg.Hatched -= Egg_Hatched;
                    Egg = null;
                }
            }
        }
    }
}
