/*
 * An actor that ignores element movement. Both movement callbacks are empty overrides, so the base
 * start and finish handling never runs for this actor or for subclasses that call base.
 */
using GalraLin;
using VisualCore;
using VisualCore.Animation;
using VisualCore.Events;
using World.Elements;

namespace Render.Actors
{
    public class PropActor : Actor
    {
        public PropActor(Element element, string name)
            : base(element, name)
        {
        }

        protected override void OnElementMovingFinished(World.Elements.ElementMovingFinishedEventArgs e)
        {

        }

        protected override void OnElementMovingStarted(World.Elements.ElementMovingStartedEventArgs e)
        {

        }
    }
}
