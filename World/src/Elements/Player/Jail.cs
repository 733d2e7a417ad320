using GalraLin;
using GalraLin.Maps;
using Microsoft.Xna.Framework;

namespace World.Elements.Player
{
    /// <summary>
    /// Holds a TalteroNPC that it creates itself instead of taking one from a level marker.
    /// </summary>
    public class Jail : Element
    {
        public TalteroNPC JailedTaltero { get; private set; }

        public override GameObjectKind Category
        {
            get { return GameObjectKind.Jail; }
        }

        #region Public Constructors

        public Jail()
            : base(false)
        { }

        #endregion

        #region Protected Methods

        protected override void OnInitialized()
        {
            base.OnInitialized();
            IsFlammable = false;
        }

        protected override void OnSetFromMarker(GalraLin.Maps.ElementMarker marker)
        {
            // Depends on OnLevelRegistered having already created JailedTaltero; if that has not
            // happened, this throws NullReferenceException.
            base.OnSetFromMarker(marker);
            JailedTaltero.SetFromNothing(MapLocation);
        }

        protected override void OnLevelRegistered()
        {
            base.OnLevelRegistered();

            // Create a new taltero because I really don't want to handle a TalteroNPC being inside this location when an undo
            // occurs... then where do you put it?
            if (JailedTaltero == null)
            {
                JailedTaltero = new TalteroNPC();
                Level.AddTemporaryElement(JailedTaltero);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The jail owns its taltero and disposes it along with itself.
            if (disposing && JailedTaltero != null)
            {
                JailedTaltero.Dispose();
                JailedTaltero = null;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
