/*
 * Keeps at most one full-map paintable per sort layer and drives those overlays together. Each
 * overlay is sized to the current environment's map when it is added. The constructor subscribes
 * to global events, so every held overlay receives each broadcast cue. Update advances the
 * overlays each frame, and Recycle sends them back to the idle cue with their animation restarted.
 * Dispose unsubscribes, disposes every overlay and sets the map to null, so the collection should
 * not be used after that.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Collections.ObjectModel;
using GalraLin;
using VisualCore;
using VisualCore.Events;
using GalraLin.Events;

namespace Render.Scenes
{
    public class OverlayCollection : IDisposable
    {
        /// <summary>
        /// Backing store for OverlayMap, which wraps this same dictionary so readers see
        /// replacements without being able to edit it.
        /// </summary>
        private Dictionary<SortLayer, BasicPaintable> _overlayMap;

        public ReadOnlyDictionary<SortLayer, BasicPaintable> OverlayMap { get; private set; }

        public OverlayCollection()
        {
            _overlayMap = new Dictionary<SortLayer, BasicPaintable>();

            OverlayMap = new ReadOnlyDictionary<SortLayer, BasicPaintable>(_overlayMap);

            EventAggregator.Subscribe<GlobalEventArgs>(OnGlobalEvent);
        }

        private void OnGlobalEvent(GlobalEventArgs e)
        {
            foreach (var paintable in _overlayMap.Values)
            {
                paintable.Cue(e.Cue);
            }
        }

        public void AddOverlay(SortLayer layer, string name)
        {
            BasicPaintable existing = null;

            _overlayMap.TryGetValue(layer, out existing);

            // Replacing a layer disposes the old overlay first, so only one overlay per layer
            // stays live.
            if (existing != null)
            {
                existing.Dispose();
            }

            var overlay = new BasicPaintable(name, VisualLayer.Game);
            overlay.DestinationRectangle = new Rectangle(0, 0, RenderUtilities.CurrentEnvironment.MapWidth, RenderUtilities.CurrentEnvironment.MapHeight);
            // The overlay is centred horizontally and sits at the bottom edge of the map; for
            // example, a 640x480 map gives (320, 480, 0).
            overlay.Position = new Vector3(RenderUtilities.CurrentEnvironment.MapWidth / 2, RenderUtilities.CurrentEnvironment.MapHeight, 0);
            overlay.Cue(new Cue(GameEvent.Idle));

            _overlayMap[layer] = overlay;
        }

        public void Update(GameTime gameTime)
        {
            foreach (var paintable in _overlayMap.Values)
            {
                paintable.Update(gameTime);
            }
        }

        public void Recycle()
        {
            foreach (var paintable in _overlayMap.Values)
            {
                paintable.Cue(new Cue(GameEvent.Idle));

                paintable.VisualManager.ResetCurrentAnimation();
            }
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The null check makes a second Dispose return early without unsubscribing again.
            if (!disposing || _overlayMap == null)
            {
                return;
            }

            EventAggregator.Unsubscribe<GlobalEventArgs>(OnGlobalEvent);

            foreach (var paintable in _overlayMap)
            {
                paintable.Value.Dispose();
            }

            _overlayMap.Clear();

            _overlayMap = null;
        }
        #endregion
    }
}
