/*
 * Shows a nest objective. When the nest raises Nested, the actor cues its Nested animation. The
 * handler is attached in the constructor and detached on disposal.
 */
using System;
using GalraLin;
using VisualCore.Animation;
using World.Elements.Player;

namespace Render.Actors
{
    public class NestActor : ObjectiveActor
    {
        public Nest Nest { get; private set; }

        public NestActor(Nest nest)
            : base(nest, "Nest")
        {
            Nest = nest;

            Nest.Nested += Nest_Nested;
            base.IsBouncy = false;
        }

        /// <summary>
        /// This empty override does not call the base handler, so nothing at all happens when an
        /// animation ends.
        /// </summary>
        protected override void OnAnimationEnded(AnimationEndedEventArgs e)
        {
        }

        ////// === ============== === \\\\\\
        /////  === EVENT HANDLERS ===  \\\\\
        ////   === ============== ===   \\\\
        void Nest_Nested(object sender, EventArgs e)
        {
            this.Cue(new Cue(GameEvent.Nested), true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the handler so the nest no longer cues this actor after it is disposed.
                Nest.Nested -= Nest_Nested;
            }

            base.Dispose(disposing);
        }
    }
}
