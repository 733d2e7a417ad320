using GalraLin;
using Microsoft.Xna.Framework;
using VisualCore;

namespace Render.Stickers
{
    /// <summary>
    /// A still visual laid on one map tile and pushed toward an edge of it by its justification.
    /// A solid sticker takes part in depth sorting; any other sticker is flat.
    /// </summary>
    public class TileSticker : PaintableObject
    {
        public Direction Facing { get; private set; }

        public TileSticker(string name, Direction facing, SortLayer sortLayer, bool isSolid) : base(name)
        {
            Facing = facing;
            SortLayer = sortLayer;
            IsFlat = !isSolid;
        }

        /// <summary>
        /// Places the sticker on the tile: Left, Top and Right, Bottom put it against that edge,
        /// Center (or Stretch) in the middle of the tile.
        /// </summary>
        public void SetToTile(Point tile, HorizontalJustification horizontalJustification, VerticalJustification verticalJustification)
        {
            HorizontalJustification = horizontalJustification;
            VerticalJustification = verticalJustification;

            var pixelLocation = RenderUtilities.GetPixelLocationFromTileLocation(tile);
            int x = pixelLocation.X + RenderUtilities.TileHalfSize;
            int y = pixelLocation.Y + RenderUtilities.TileHalfSize;

            if (horizontalJustification == HorizontalJustification.Left)
            {
                x = pixelLocation.X;
            }
            else if (horizontalJustification == HorizontalJustification.Right)
            {
                x = pixelLocation.X + RenderUtilities.TileSize;
            }

            if (verticalJustification == VerticalJustification.Top)
            {
                y = pixelLocation.Y;
            }
            else if (verticalJustification == VerticalJustification.Bottom)
            {
                y = pixelLocation.Y + RenderUtilities.TileSize;
            }

            Position = new Vector3(x, y, Position.Z);
            Invalidate();
            RaiseSortPositionChanged();
        }

        /// <summary>
        /// Idles toward the sticker's facing rather than the default direction.
        /// </summary>
        public override void OnInitialized()
        {
            base.OnInitialized();
            VisualManager.CueAnimation(new Cue(GameEvent.Idle, Facing), true);
        }
    }
}
