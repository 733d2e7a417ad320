/*
 * Holds a world's background and lighting colors plus its tile event publishers. The list passed
 * in is kept as it is and exposed read-only, so later changes the caller makes to that list are
 * visible here.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using VisualCore.Events;

namespace VisualCore.Definitions
{
    public class WorldDefinition : EventfulDefinition
    {
        public Color BackgroundColor { get; private set; }
        public Color LightingColor { get; private set; }
        public IReadOnlyList<TileEventPublisher> TileEventPublishers { get { return _tileEventPublishers; } }

        List<TileEventPublisher> _tileEventPublishers;

        public WorldDefinition(Color backgroundColor, Color lightingColor, List<TileEventPublisher> tileEventPublishers) : base ()
        {
            BackgroundColor = backgroundColor;
            LightingColor = lightingColor;
            _tileEventPublishers = tileEventPublishers;
        }
    }
}
