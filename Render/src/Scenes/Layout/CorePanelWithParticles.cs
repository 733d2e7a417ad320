/*
 * Extends a layout panel to collect each UI-layer PaintableObject announced through the event
 * aggregator, then updates and draws them after the panel's own content. The subscription is made
 * in the constructor and undone in Dispose, so the panel keeps receiving paintables until it is
 * disposed. It also owns a UI-layer particle manager, which is cleared along with the children and
 * disposed with the panel.
 */
using VisualCore.Particles;
using VisualCore;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using ParticlesVC = VisualCore.Particles;
using GalraLin.Events;
using GalraLin;

namespace Render.Scenes.Layout
{
    using global::Layout;
    using VisualCore.Events;

    public class CorePanelWithParticles : CorePanel, System.IDisposable
    {
        private ParticleManager _particleManager;
        /// <summary>
        /// Only PaintableAdded writes to this list, appending each accepted paintable.
        /// </summary>
        private List<PaintableObject> _paintables = new List<PaintableObject>();

        public CorePanelWithParticles() : base()
        {
            _particleManager = new ParticleManager(VisualLayer.UI);

            EventAggregator.Subscribe<PaintableCollectionObjectCreatedEventArgs>(PaintableAdded);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Paintables update after the panel's own children, in the order they were announced.
            for (int i = 0; i < _paintables.Count; i++)
            {
                _paintables[i].Update(gameTime);
            }
        }

        public override void Draw()
        {
            base.Draw();

            for (int i = 0; i < _paintables.Count; i++)
            {
                PaintableObject paintable = _paintables[i];

                // Inactive paintables stay in the list but are skipped; the draw uses the current
                // animation frame's sprite effects and a layer depth of 0.
                if (paintable.IsActive)
                {
                    RenderUtilities.SpriteBatch.Draw(paintable.VisualManager.VisualSource.GetTexture(), paintable.DestinationRectangle, paintable.VisualManager.VisualSource.SourceRectangle, paintable.GetTint(), paintable.WarpingOptions.Rotation, paintable.Origin, paintable.VisualManager.CurrentAnimation.CurrentFrame.SpriteEffects, 0f);
                }
            }
        }

        public override void ClearChildren()
        {
            base.ClearChildren();
            _particleManager.Clear();
        }

        private void PaintableAdded(VisualCore.Events.PaintableCollectionObjectCreatedEventArgs paintableObjectAddedEventArgs)
        {
            // Paintables on other layers, and those that are not a PaintableObject, are ignored.
            if (paintableObjectAddedEventArgs.Paintable.VisualLayer != VisualLayer.UI
                || !(paintableObjectAddedEventArgs.Paintable is PaintableObject paintableObject))
            {
                return;
            }

            _paintables.Add(paintableObject);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Matches the subscription made in the constructor.
                EventAggregator.Unsubscribe<PaintableCollectionObjectCreatedEventArgs>(PaintableAdded);

                if (_particleManager != null)
                {
                    _particleManager.Dispose();
                    _particleManager = null;
                }
            }
        }
    }
}
