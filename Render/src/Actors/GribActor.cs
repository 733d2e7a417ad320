/*
 * Renders a grabbing enemy together with a separate tongue paintable. The grib's Grabbed and
 * Released events drive paired cues: a grab plays GrabStarted on the grib and stretches the tongue
 * from this actor to the grabbed element's visual. A release plays GrabEnded on both. When the
 * grib's release animation ends, it returns to idle. The tongue expires once its own release
 * animation ends with nothing held.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using VisualCore;
using VisualCore.Animation;
using VisualCore.Events;
using World.Elements.Enemies;
using Render.Actors.StretchPaintables;

namespace Render.Actors
{
    /// <summary>
    /// Grabbing enemy with a separate tongue actor that stretches from the grib to its target.
    /// </summary>
    public class GribActor : Actor
    {
        #region Grib

        public GribTongue Tongue { get; private set; }
        public Grib Grib { get; private set; }

        #endregion

        #region Constructor and Destructor

        public GribActor(Grib grib, string name) :
            base(grib, name)
        {
            Grib = grib;

            // Idle is only cued once the visuals have loaded, so there is an animation to play it
            // on.
            VisualManager.Loaded += VisualManager_Loaded;

            Grib.Grabbed += Grib_Grabbed;
            Grib.Released += Grib_Released;

            // The tongue takes the facing the grib has when this actor is built.
            Tongue = new GribTongue("GribTongue", grib.Facing);
            Tongue.VisualManager.AnimationEnded += GribTongue_AnimationEnded;
            // The tongue is its own paintable and expires after release when nothing is held.
            PaintableCollectionObjectCreatedEventArgs.Raise(Tongue, true, null, false);
            Tongue.Initialize();
        }

        #endregion

        #region Overrides

        protected override void OnUndoing()
        {
            base.OnUndoing();
        }

        protected override void OnAnimationEnded(AnimationEndedEventArgs e)
        {
            // Returns to idle after the release animation instead of using the default handling.
            if (VisualManager.CurrentAnimation.Definition.Cue.Category == GameEvent.GrabEnded)
            {
                VisualManager.CueAnimation(new Cue(GameEvent.Idle, Element.Facing), true);
            }
            else
            {
                base.OnAnimationEnded(e);
            }
        }

        public override void OnInitialized()
        {
            base.OnInitialized();
        }

        #endregion

        #region Events

        void Grib_Released(object sender, System.EventArgs e)
        {
            // Both the grib and the tongue play the release animation. Their ends are handled
            // separately, by OnAnimationEnded and GribTongue_AnimationEnded.
            VisualManager.CueAnimation(new Cue(GameEvent.GrabEnded, Element.Facing), true);
            Tongue.VisualManager.CueAnimation(new Cue(GameEvent.GrabEnded, Element.Facing), true);
        }

        void Grib_Grabbed(object sender, World.Elements.Element e)
        {
            VisualManager.CueAnimation(new Cue(GameEvent.GrabStarted, Element.Facing), true);
            // The target is whatever visual the grabbed element carries. Because of the as cast,
            // it is null when that visual isn't a PaintableObject.
            PaintableObject target = e.VisualData as PaintableObject;
            Tongue.SetTargets(this, target);
        }

        void VisualManager_Loaded(object sender, System.EventArgs e)
        {
            VisualManager.CueAnimation(new Cue(GameEvent.Idle, Element.Facing), true);
        }

        void GribTongue_AnimationEnded(object sender, System.EventArgs e)
        {
            // Expires the tongue only when release has finished and nothing is still grabbed.
            if (Tongue.VisualManager.CurrentAnimation.Definition.Cue.Category == GameEvent.GrabEnded && Grib.GrabbedElement == null)
            {
                Tongue.Expire();
            }
        }

        #endregion

        #region IDisposable
        protected override void Dispose(bool disposing)
        {
            // Handlers are removed only on explicit dispose. Grib is cleared, so a repeat dispose
            // skips its unhooking.
            if (disposing)
            {
                if (VisualManager != null)
                {
                    VisualManager.Loaded -= VisualManager_Loaded;
                }
                if (Tongue != null && Tongue.VisualManager != null)
                {
                    Tongue.VisualManager.AnimationEnded -= GribTongue_AnimationEnded;
                }
                if (Grib != null)
                {
                    Grib.Grabbed -= Grib_Grabbed;
                    Grib.Released -= Grib_Released;
                    Grib = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
