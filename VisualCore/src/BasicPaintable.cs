using Microsoft.Xna.Framework;

using GalraLin;

using VisualCore.Events;

namespace VisualCore
{
    /// <summary>
    /// BasicPaintable is a minimal PaintableObject, typically used for static non-animating paintables, such as environments.
    /// </summary>
    public class BasicPaintable : PaintableBase
    {
        #region Fields

        private VisualLayer _visualLayer;

        #endregion

        #region Properties

        public override VisualLayer VisualLayer
        {
            get { return _visualLayer; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a BasicPaintable instance.
        /// </summary>
        /// <param name="name">The name of the texture resource associated with this BasicPaintable</param>
        /// <param name="visualLayer">This is required for the content system, but it is not used to draw static paintables</param>
        public BasicPaintable(string name, VisualLayer visualLayer = VisualLayer.Game)
        {
            // Name and layer are assigned before the load request is raised, because the request
            // passes this instance to its handlers.
            this.Name = name;
            _visualLayer = visualLayer;

            PaintableObjectRequestsLoadEventArgs.Raise(this);

            // The idle cue follows the load request. It is the only cue this class issues.
            this.Cue(new Cue(GameEvent.Idle), true);
        }

        #endregion
    }
}
