/*
 * Animates a Taltero NPC as a prop, so base movement handling does nothing, but it plays its own
 * walk start and hop. The IsJailed flag decides whether the NPC watches the player. While it
 * watches, every ended animation is replaced by a north-facing Idle, and otherwise the base
 * handling runs. A facing change cues Idle in the new facing. The one-argument constructor picks a
 * random name from a shared static collection, which the static constructor fills before first
 * use.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using VisualCore.Animation;
using VisualCore.Particles;
using World;
using World.Elements.Player;

namespace Render.Actors
{
    public class TalteroNPCActor : PropActor
    {
        /// <summary>
        /// Shared by all instances and publicly writable, so replacing it changes the names that
        /// later one-argument constructions pick from.
        /// </summary>
        public static RandomCollection<string> TalteroColors;

        private bool _isJailed;

        public TalteroNPC TalteroNPC { get; private set; }

        public bool IsJailed
        {
            get { return _isJailed; }
            set
            {
                // Setting the same value again does nothing, and only a real change calls
                // SetJailStuff.
                if (_isJailed != value)
                {
                    _isJailed = value;
                    SetJailStuff();
                }
            }
        }

        public TalteroNPCActor(TalteroNPC talteroNPC)
            : base(talteroNPC, TalteroColors.GetRandom())
        {
            TalteroNPC = talteroNPC;
            TalteroNPC.FacingChanged += TalteroNPC_FacingChanged;

            base.IsBouncy = false;
        }

        public TalteroNPCActor(TalteroNPC talteroNPC, string name)
            : base(talteroNPC, name)
        {
            TalteroNPC = talteroNPC;
            TalteroNPC.FacingChanged += TalteroNPC_FacingChanged;

            base.IsBouncy = false;
        }

        public override void OnInitialized()
        {
            base.OnInitialized();

            // Reapplies a jailed state on initialization. An unjailed NPC keeps whatever
            // IsWatchingPlayer value it already has.
            if (IsJailed)
                SetJailStuff();

            this.Cue(new Cue(GameEvent.Idle, Direction.North), true);
        }

        protected override void OnElementMovingStarted(World.Elements.ElementMovingStartedEventArgs e)
        {
            // Start and Go
            base.OnElementMovingStarted(e);
            // The base call reaches PropActor's empty override, so only this walk cue and the hop
            // take effect.
            this.Cue(new Cue(GameEvent.WalkStarted, e.DirectionMoving), true);
            Hop(Direction.North);
        }

        void SetJailStuff()
        {
            if (IsJailed)
            {
                // IsWatchingPlayer mirrors IsJailed: it is true while jailed and false otherwise.
                TalteroNPC.IsWatchingPlayer = true;
            }
            else
            {
                TalteroNPC.IsWatchingPlayer = false;
            }
        }

        void TalteroNPC_FacingChanged(object sender, System.EventArgs e)
        {
            this.Cue(new Cue(GameEvent.Idle, TalteroNPC.Facing), true);
        }

        protected override void OnAnimationEnded(AnimationEndedEventArgs e)
        {
            // A watching NPC goes back to a north-facing Idle after every animation, whatever that
            // animation was.
            if (TalteroNPC.IsWatchingPlayer)
            {
                this.Cue(new Cue(GameEvent.Idle, Direction.North), true);
            }
            else
            {
                base.OnAnimationEnded(e);
            }
        }

        /// <summary>
        /// Adds nothing beyond the base update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (TalteroNPC != null))
            {
                TalteroNPC.FacingChanged -= TalteroNPC_FacingChanged;
                TalteroNPC = null;
            }

            base.Dispose(disposing);
        }

        static TalteroNPCActor()
        {
            // The static constructor runs once before the first instance is created, so
            // TalteroColors is filled before the one-argument constructor reads it.
            TalteroColors = new RandomCollection<string>()
            {
                "RedTalteroNPC", "GreenTalteroNPC", "YellowTalteroNPC", "PurpleTalteroNPC", "PinkTalteroNPC", "TealTalteroNPC", "GrayTalteroNPC"
            };
        }
    }
}
