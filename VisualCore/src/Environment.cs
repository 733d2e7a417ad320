/*
 * Derives the map, scene and drawable-area sizes and the X/Y sprite scales from a resolution's
 * tile size and the view size, all in the constructor. The map is always 13 by 10 tiles. An 11:8
 * view aspect ratio decides between two layouts: widen the scene to fill a wide view, or let the
 * drawable area run taller than the screen.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GalraLin;

namespace VisualCore
{
    public class Environment
    {
        #region Properties

        public string Name { get; private set; }

        public int TileSize { get; private set; }

        // The Number of tiles * tile size for total area
        public int MapWidth { get; private set; }
        public int MapHeight { get; private set; }

        // The drawable area in source resolution
        public int SceneWidth { get; private set; }
        public int SceneHeight { get; private set; }

        // Adjusted final screen size
        public int ScreenWidth { get; private set; }
        public int ScreenHeight { get; private set; }

        // Center for scaled area
        public int DrawableAreaWidth { get; private set; }
        public int DrawableAreaHeight { get; private set; }

        private float MapAspectRatio { set; get; }
        public float MapInverseAspectRatio { get; private set; }
        public float MinimumAspectRatio { get; private set; }
        private float MinimumInverseAspectRatio { set; get; }

        public float XDpi { get; private set; }
        private float YDpi { set; get; }

        public float XScale { get; private set; }
        public float YScale { get; private set; }

        public int YClipped { get; private set; }

        #endregion

        #region Constructors

        public Environment(Resolution resolution, DisplayMode displayMode, int viewWidth, int viewHeight, float xDpi = 96, float yDpi = 96)
        {
            this.Name = resolution.ToString();
            this.TileSize = ResolutionUtilities.GetTileSize(resolution);

            this.ScreenWidth = viewWidth;
            this.ScreenHeight = viewHeight;

            this.XDpi = xDpi;
            this.YDpi = yDpi;

            int mapTilesWide = 13;
            int mapTilesHigh = 10;

            this.MapWidth = mapTilesWide * this.TileSize;
            this.MapHeight = mapTilesHigh * this.TileSize;

            // Clamps each screen dimension to at least half the map; with a tile size of 64 the
            // map is 832 by 640, so a view smaller than 416 by 320 is treated as that size.
            this.ScreenWidth = Math.Max(MapWidth / 2, ScreenWidth);
            this.ScreenHeight = Math.Max(MapHeight / 2, ScreenHeight);

            this.MapAspectRatio = (float)this.MapWidth / (float)this.MapHeight;
            this.MapInverseAspectRatio = (float)this.MapHeight / (float)this.MapWidth;

            this.MinimumAspectRatio = (float)(11 * TileSize) / (float)(8 * TileSize);
            this.MinimumInverseAspectRatio = (float)(8 * TileSize) / (float)(11 * TileSize);

            // Set the scene size for widescreen
            if (((float)viewWidth / (float)viewHeight) > this.MinimumAspectRatio)
            {
                // Wide case: the scene keeps the map height and widens by the screen-to-map aspect
                // ratio, capped at the display width. A 1920 by 1080 view (1.78 > 1.375) gives 832
                // × 1.778 × 0.769 ≈ 1137, and both scales come out near 1.69. The test uses the
                // raw view size, not the clamped ScreenWidth.
                this.SceneHeight = this.MapHeight;
                this.SceneWidth = Math.Min((int)((float)this.MapWidth * ((double)this.ScreenWidth / (double)this.ScreenHeight) * this.MapInverseAspectRatio), displayMode.Width);

                this.DrawableAreaHeight = this.ScreenHeight;
                this.DrawableAreaWidth = this.ScreenWidth;
            }
            else
            {
                // Narrow case: the scene is the whole map and the drawable area keeps the map's
                // proportions at screen width, so a 1024 by 768 view gives 1024 by 787.
                this.SceneHeight = this.MapHeight;
                this.SceneWidth = this.MapWidth;

                this.DrawableAreaWidth = this.ScreenWidth;
                this.DrawableAreaHeight = (int)((float)this.DrawableAreaWidth * this.MapInverseAspectRatio);
            }

            // Determine how much to scale sprites to account for the drawable mapArea we desire
            this.XScale = (float)this.DrawableAreaWidth / (float)this.SceneWidth;
            this.YScale = (float)this.DrawableAreaHeight / (float)this.SceneHeight;

            // This is negative only when the drawable area is taller than the screen: 768 - 787 =
            // -19 in the narrow example, and 0 otherwise.
            this.YClipped = Math.Min(0, this.ScreenHeight - this.DrawableAreaHeight);
        }

        #endregion
    }
}
