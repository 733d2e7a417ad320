using GalraLin;
using GalraLin.Flows;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Render.Lighting;
using System;
using System.Collections.Generic;
using VisualCore;
using VisualCore.Animation;
using VisualCore.Definitions;
using VisualCore.Particles;
using VisualCore.Painting;
using World.Elements.Events;
using World.Maps;

namespace Render.Scenes
{

    /// <summary>
    /// Paint given BLevel and PaintableLevels onto the screen using the given SpriteBatch. Offset is a simple pixel translation.
    /// </summary>
    public class LevelPainter : IDisposable
    {

        #region Fields



        /// <summary>
        /// Only meaningful during Draw, where it holds the caller's viewport until it is restored.
        /// </summary>
        Viewport _oldViewport = new Viewport();

        ScreenShaker _screenShaker;

        ContentLoader _contentLoader;

        Point _pixelOffset;
        #endregion

        #region Properties
        /// <summary>
        /// The lighting manager controls lighting states, colors and their transitions.
        /// </summary>
        public LightingManager LightingManager { get; private set; }

        /// <summary>
        /// Pixel Offset moves the map in the pixel world.
        /// </summary>
        public Point PixelOffset
        {
            get
            {
                return _pixelOffset;
            }
            set
            {
                _pixelOffset = value;
            }
        }

        public PaintableLevel PaintableLevel { get; private set; }
        /// <summary>
        /// The level for this LevelPainter.
        /// </summary>
        public Level Level { get { return PaintableLevel.Level; } }

        /// <summary>
        /// The PaintableObjects for this LevelPainter.
        /// </summary>
        public PaintableCollection PaintableCollection { get; private set; }

        /// <summary>
        /// What is the size of the view port?
        /// </summary>
        public Rectangle ViewPort { get; set; }


        /// <summary>
        /// List of all Overlays to be drawn on screen. Overlays are things like frames around the screen.
        /// </summary>
        public OverlayCollection OverlayCollection { get; private set; }

        /// <summary>
        /// The level manager for particles in the level. 
        /// </summary>
        public ParticleManager ParticleManager { get; private set; }

        /// <summary>
        /// Is this scene paused? If it is paused, then the scene will not update.
        /// </summary>
        public bool IsPaused { get; set; }

        /// <summary>
        /// The background color for this scene behind the paintable tiles.
        /// </summary>
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// Should overlays be drawn?
        /// </summary>
        public bool IsDrawingOverlays { get; set; } = true;

        /// <summary>
        /// Should the tiles be drawn?
        /// </summary>
        public bool IsDrawingTiles { get; set; } = true;


        /// <summary>
        /// Paintable objects drawn instead of the PaintableCollection when set.
        /// </summary>
        public List<PaintableObject> PaintableCollectionOverride { get; set; }

        /// <summary>
        /// How transparent is the overall scene?
        /// </summary>
        public float Alpha { get; set; } = 1;

        #endregion

        #region Constructors

        /// <summary>
        /// Create a LevelPainter for a level.
        /// </summary>
        /// <param name="contentLoader"></param>
        /// <param name="level"></param>
        /// <param name="ignoreLightingColor"></param>
        public LevelPainter(ContentLoader contentLoader,  Level level,  bool ignoreLightingColor = false)
        {
            LightingManager = new LightingManager();
            _screenShaker = new ScreenShaker();
            _contentLoader = contentLoader;
            ParticleManager = new ParticleManager(VisualLayer.Game);
            PaintableCollection = new PaintableCollection();
            PaintableLevel = new PaintableLevel(level,contentLoader.ContentLibrary, contentLoader.ContentLibrary);
            OverlayCollection = new OverlayCollection();

            // The world settings are looked up by the tileset name, and BackgroundColor is taken
            // from them even when lighting color is ignored.
            WorldDefinition worldDefinition = contentLoader.ContentLibrary.GetResource<WorldDefinition>(Level.LevelDefinition.MapData.TilesetName,"WorldSettings");
            if (ignoreLightingColor == false)
                LightingManager.DefaultLighting = worldDefinition.LightingColor;
      
            BackgroundColor = worldDefinition.BackgroundColor;
            PixelOffset = Point.Zero;
            // By default the viewport covers the whole level from the top-left corner.
            ViewPort = new Rectangle(0, 0, PaintableLevel.Bounds.Width, PaintableLevel.Bounds.Height);
        }

        /// <summary>
        /// Move all data from one LevelPainter to another.
        /// </summary>
        /// <param name="other"></param>
        public LevelPainter(LevelPainter other)
        {
            // Only the default lighting color is carried over. Lighting transitions, shake, Alpha,
            // the drawing flags and the override list start at their defaults.
            _screenShaker = new ScreenShaker();
            LightingManager = new LightingManager();
            LightingManager.DefaultLighting = other.LightingManager.DefaultLighting;
            BackgroundColor = other.BackgroundColor;
            ParticleManager = other.ParticleManager;
            PaintableCollection = other.PaintableCollection;
            PaintableLevel = other.PaintableLevel;
            OverlayCollection = other.OverlayCollection;

            // The source painter no longer owns these objects. Its null-checked PrepareForDisposal
            // and Dispose then skip them, but its Update, Draw and Recyle would fail.
            other.ParticleManager = null;
            other.PaintableCollection = null;
            other.PaintableLevel = null;
            other.OverlayCollection = null;

            PixelOffset = other.PixelOffset;
            // This size comes from the current environment's map, not from the level bounds used
            // by the other constructor.
            ViewPort = new Rectangle(0, 0,RenderUtilities.CurrentEnvironment.MapWidth, RenderUtilities.CurrentEnvironment.MapHeight);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Call to initialize the paintable collections, tiles and flows.
        /// </summary>
        public void Initialize()
        {
            // Flow events are loaded into the level before the paintables are sorted.
            _contentLoader.LoadLevelFlowEventMap(PaintableLevel);
            PaintableCollection.Sort();
            

            //set overlay
            VisualDefinition overlayDef;
            // The overlay is optional; without an "Overlay" resource, no overlay is added.
            if(_contentLoader.ContentLibrary.TryGetReource<VisualDefinition>("Overlay",out overlayDef))
            {
                OverlayCollection.AddOverlay(overlayDef.SortLayer, "Overlay");
            }

        }

        /// <summary>
        /// Recyle the level painter.
        /// </summary>
        public void Recyle()
        {
            // The level is recycled before the paintable level that wraps it.
            ParticleManager.Recycle();
            PaintableLevel.Level.Recycle();
            PaintableCollection.Recycle();
            PaintableLevel.Recycle();
            OverlayCollection.Recycle();
        }

        /// <summary>
        /// Draw the scene. Should be called between spritebatch.Begin and end.
        /// </summary>
        public void Draw()
        {
            // Ends the caller's batch and restarts it with point sampling and the shake or
            // centering transform, so this method needs an open batch. Every draw below uses
            // Deferred mode, so call order is paint order and layer depth has no effect.
            SetDrawMode(0);
            _oldViewport = RenderUtilities.GraphicsDevice.Viewport;
            RenderUtilities.GraphicsDevice.Viewport = new Viewport(ViewPort);
            if(IsDrawingTiles)
                DrawLevel(PaintableLevel);


            if (PaintableCollectionOverride == null)
                DrawPaintableCollection(PaintableCollection.Paintables);
            else
                DrawPaintableCollection(PaintableCollectionOverride);

            DrawOverlay(SortLayer.Foreground);

            // Reopens the batch with no transform and default rasterizer state, so shake,
            // centering and scissoring do not carry into the caller's later draws.
            ResetDrawMode();

            // The caller's viewport saved at the start of Draw is put back.
            RenderUtilities.GraphicsDevice.Viewport = _oldViewport;
        }

        /// <summary>
        /// Draws a level to the spritebatch: tiles first, then flows, each followed by its overlay.
        /// </summary>
        /// <param name="level"></param>
        public void DrawLevel(IPaintableLevel level)
        {
            // Paint order is all tiles, the Background overlay, all flows, then the Middle overlay.
            // Objects and the top Foreground overlay are drawn after this in Draw.
            for (int i = 0; i < level.Tiles.Count; i++)
                DrawTile(level.Tiles[i]);

            DrawOverlay(SortLayer.Background);

            for (int i = 0; i < level.Tiles.Count; i++)
                DrawFlow(level.Tiles[i]);

            DrawOverlay(SortLayer.Middle);
        }

        /// <summary>
        /// Draw overlay by sorty layer.
        /// </summary>
        /// <param name="sortyLayer"></param>
        public void DrawOverlay(SortLayer sortyLayer)
        {
            if (IsDrawingOverlays == false)
                return;


            BasicPaintable overlay;
            // TryGetValue leaves overlay null when no overlay is registered for this layer, so
            // that layer is skipped.
            OverlayCollection.OverlayMap.TryGetValue(sortyLayer, out overlay);
            if (overlay != null)
            {
                RenderUtilities.SpriteBatch.Draw(
             overlay.VisualManager.CurrentAnimation.CurrentFrame.GetTexture(),
                Translate(overlay.DestinationRectangle),
                overlay.VisualManager.VisualSource.SourceRectangle,
             GetPaintableTint(overlay));
            }
        }

        /// <summary>
        /// Draw a list of objects that are paintable.
        /// </summary>
        /// <param name="paintableCollection"></param>
        public void DrawPaintableCollection(IList<PaintableObject> paintableCollection)
        {
            for (int i = 0; i < paintableCollection.Count; i++)
                DrawPaintableObject(paintableCollection[i]);
        }

        /// <summary>
        /// Offset the rectangle by the PixelOffset.
        /// </summary>
        /// <param name="rectangle"></param>
        /// <returns></returns>
        public Rectangle Translate(Rectangle rectangle)
        {
            // Rectangle is a value type, so only this copy moves; the caller's rectangle is
            // unchanged.
            rectangle.Offset(PixelOffset);
            return rectangle;
        }

        /// <summary>
        /// Draw a tile to the spritebatch.
        /// </summary>
        /// <param name="tile"></param>
        public void DrawTile(PaintableTile tile)
        {
            // Tiles whose flows mark them hidden are skipped; their flows are still drawn by
            // DrawFlow.
            if(tile.Flows.IsTileVisible)
            RenderUtilities.SpriteBatch.Draw(tile.VisualManager.VisualSource.GetTexture(),
                Translate(tile.DestinationRectangle),
                tile.VisualManager.CurrentAnimation.CurrentFrame.SourceRectangle,
                GetPaintableTint(tile),
                tile.WarpingOptions.Rotation,
                Vector2.Zero,
                tile.WarpingOptions.SpriteEffects,
                1f);
        }

        /// <summary>
        /// Draw the flows being displayed by the tile.
        /// </summary>
        /// <param name="tile"></param>
        public void DrawFlow(PaintableTile tile)
        {
            //convert tiles destiniation rectangle to the flows source(tile awere of only its height rectangle by default).
            Rectangle flowDestination = tile.DestinationRectangle;
            // Shifts the destination by half a tile on both axes to pair with
            // RenderUtilities.TileOrigin as the pivot, so a rotated flow turns about that point.
            flowDestination.Offset(RenderUtilities.TileHalfSize, RenderUtilities.TileHalfSize);

            //--Draw all visible flows.
            foreach (FlowAnimationInstance flowInstance in tile.Flows.VisibleFlows)
                RenderUtilities.SpriteBatch.Draw(flowInstance.CurrentFrame.GetTexture(), Translate(flowDestination),
                    flowInstance.CurrentFrame.SourceRectangle, GetFlowTint(tile), flowInstance.Rotation, RenderUtilities.TileOrigin, SpriteEffects.None, 1);
            

        }

        /// <summary>
        /// Draw an individual paintable object to the spritebatch.
        /// </summary>
        /// <param name="paintableObject"></param>
        public void DrawPaintableObject(PaintableObject paintableObject)
        {
            //if this paintable object is not active(should be counted as null) or the destination rectangle has no area(off screen), don't draw it.
            if (paintableObject.IsActive == false || paintableObject.DestinationRectangle.IsEmpty)
                return;

            //cache the destination rectangle and source rectangle.
            Rectangle destRect = paintableObject.DestinationRectangle;
            Rectangle sourRect = paintableObject.VisualManager.VisualSource.SourceRectangle;

            //move some of the source rectangle off canvas if we need slanting.
            if (paintableObject.WarpingOptions.Rotation != 0)
            {
                //set draw mode to draw only the top half of the paintable object... this will draw it slanted.
                SetDrawMode((int)paintableObject.Position.Y);
            }
            //else try to do partial box culling using the Yaxis.. this will make it look like its coming up out the groud.
            else
            {
                int diff = paintableObject.Height - destRect.Height;
                if (diff > 0)
                {
                    // The part of the object hidden below the destination height is cut from the
                    // source in proportion. With Height 32, destination height 24 and source
                    // height 64, diff is 8, hiddenSourceRows is 8 / 32 * 64 = 16, and the source
                    // keeps 48 rows. The float result is truncated toward zero.
                    int hiddenSourceRows = (int)((float)diff / (float)paintableObject.Height * (float)sourRect.Height);
                    sourRect = new Rectangle(sourRect.X, sourRect.Y, sourRect.Width, sourRect.Height - hiddenSourceRows);

                    //if the sprite effects is flipped, move the source rect down.
                    if (paintableObject.WarpingOptions.SpriteEffects == SpriteEffects.FlipVertically)
                        sourRect.Offset(0, hiddenSourceRows);
                }
            }

            //do not draw sprites with a source rect thats off screen.
            if (sourRect.Width == 0 || sourRect.Height == 0)
                return;

            //finally draw the paintable with the offsetted destination rectangle.
            destRect.Offset(paintableObject.Origin);
            
            // The destination was shifted by Origin and the same Origin is passed as the pivot. An
            // unrotated sprite therefore lands on its original rectangle, and rotation turns about
            // Origin. The pivot is in source pixels, so this holds exactly only when source and
            // destination are the same size.
            RenderUtilities.SpriteBatch.Draw(paintableObject.VisualManager.VisualSource.GetTexture(),
                Translate(destRect), sourRect,
            GetPaintableTint(paintableObject), paintableObject.WarpingOptions.Rotation, paintableObject.Origin, paintableObject.WarpingOptions.SpriteEffects, 0);

            // Restores the unclipped mode so the scissor used for this rotated object does not
            // clip the objects drawn after it.
            if (paintableObject.WarpingOptions.Rotation != 0)
                SetDrawMode();
        }

        /// <summary>
        /// Update the level painter.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {

            // Pausing also freezes shake, lighting, particles and overlays; Draw keeps painting
            // the last state.
            if (IsPaused)
                return;

            _screenShaker.Update(gameTime);
            LightingManager.Update(gameTime);
            ParticleManager.Update(gameTime);
            if (IsDrawingOverlays)
                OverlayCollection.Update(gameTime);



            // The level updates before its paintables, so they show this frame's state. The
            // cycle-completed event is raised only after all updates, and re-sorting is checked
            // after that.
            PaintableLevel.Level.Update(gameTime);
            PaintableLevel.Update(gameTime);
            PaintableCollection.Update(gameTime);
            UpdateCycleCompletedEventArgs.Raise();
            PaintableCollection.CheckForSort();

        }

        /// <summary>
        /// Send a direct cue message to all paintable objects.
        /// </summary>
        /// <param name="cue"></param>
        public void CueAll(Cue cue)
        {
            // Cues reach every paintable object first, then every tile, each passing true.
            for (int i = 0; i < PaintableCollection.Paintables.Count; i++)
                PaintableCollection.Paintables[i].Cue(cue, true);



            for (int i = 0; i < PaintableLevel.Tiles.Count; i++)
                PaintableLevel.Tiles[i].Cue(cue, true);

        }

        /// <summary>
        /// Prepare for disposal by ending all worldpublishers(which can hold references to the support layer).
        /// </summary>
        public void PrepareForDisposal()
        {
            // These can be null after their contents were moved to another painter, or after
            // Dispose.
            if (ParticleManager != null)
            {
                ParticleManager.Recycle();
                ParticleManager.IsListeningForParticleCues = false;
            }
            if (PaintableLevel != null)
                PaintableLevel.EndWorldPublishers();

            if (PaintableCollection != null)
                PaintableCollection.IsListeningForCreatedPaintables = false;
        }

        /// <summary>
        /// Set the lighting with a color.
        /// </summary>
        /// <param name="color"></param>
        public void SetLighting(Color color)
        {
            LightingManager.DefaultLighting = color;
        }

        /// <summary>
        /// Tint all paintable objects white and set lighting to WHITE.
        /// </summary>
        public void ResetLighting()
        {
            PaintableCollection.TintAll(Color.White);
            LightingManager.DefaultLighting =  Color.White;
        }

        /// <summary>
        /// Gets the flow tint... special case of alpha for flows with full flow type.
        /// </summary>
        /// <returns></returns>
        private Color GetFlowTint(PaintableTile tile)
        {
            // Lava flows ignore lighting and tile tint: white scaled only by Alpha.
            if (tile.Tile.FlowType == FlowType.Lava)
                return RenderUtilities.ScaleColorByAlpha(Color.White, Alpha);

            return GetPaintableTint(tile);
        }

        /// <summary>
        /// Get the tint value for a paintable... if that paintable has ANY tint, that tint is used. Otherwise the current lighting is used.
        /// </summary>
        /// <param name="paintable"></param>
        /// <returns></returns>
        private Color GetPaintableTint(PaintableBase paintable)
        {
            // Any non-null tint replaces the current lighting entirely; both are then scaled by
            // the scene Alpha.
            if (paintable.Tint != null)
                return RenderUtilities.ScaleColorByAlpha(paintable.GetTint(), Alpha);

            return RenderUtilities.ScaleColorByAlpha(LightingManager.CurrentLighting, Alpha);
        }

        /// <summary>
        /// Set the drawmode. by default the ydrawlevel is 0 and no Y culling is done. However it can be set to draw higher levels. This is useful if the painable cannot be sliced using the top and bottom rectangles.
        /// </summary>
        /// <param name="yLevel"></param>
        private void SetDrawMode(int yLevel = 0)
        {
            // SpriteBatch throws if Begin is called while it is already begun, so the running
            // batch is always ended first.
            RenderUtilities.SpriteBatch.End();
            if (yLevel == 0)
                RenderUtilities.SpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp,  null, null, null, GetTransformation());
            else
            {
                // A fresh rasterizer state with scissoring enabled is made on each call. The
                // scissor rectangle spans the full drawable width from y = 0 down to yLevel, so
                // pixels at or below yLevel are cut off.
                RasterizerState rasterizerState = new RasterizerState() { ScissorTestEnable = true };
                RenderUtilities.GraphicsDevice.ScissorRectangle = new Rectangle(0, 0, RenderUtilities.CurrentEnvironment.DrawableAreaWidth, yLevel);
                RenderUtilities.SpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp,  null, rasterizerState, null,GetTransformation());
            }
        }

        private void ResetDrawMode()
        {
            RenderUtilities.SpriteBatch.End();
            RenderUtilities.SpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp,  null, null, null);
        }

        public bool ForceCentering { get; set; }
        private Matrix? GetTransformation()
        {
            // Centering applies even when no shake is running; only the X axis is centered. With
            // ViewPort width 800 and MapWidth 640 this gives 400 - 320 = 80 pixels plus the shake
            // X. Both halves use integer division.
            if(ForceCentering)
                return Matrix.CreateTranslation(_screenShaker.ShakeVector.X + ViewPort.Width / 2 - RenderUtilities.CurrentEnvironment.MapWidth / 2,
                    _screenShaker.ShakeVector.Y,0);

            if (_screenShaker.IsShaking)
                return Matrix.CreateTranslation(_screenShaker.ShakeVector.X,_screenShaker.ShakeVector.Y,0);

            // A null matrix makes SpriteBatch.Begin use no transform.
            return null;
        }


        #endregion

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Particle cues, world publishers and creation listening are stopped before the
                // objects they feed are disposed.
                PrepareForDisposal();

                if (ParticleManager != null)
                {
                    ParticleManager.Dispose();
                    ParticleManager = null;
                }
                if (OverlayCollection != null)
                {
                    OverlayCollection.Dispose();
                    OverlayCollection = null;
                }
                if (PaintableLevel != null)
                {
                    // The level is read before PaintableLevel is cleared, and is disposed after
                    // the paintable level that wraps it.
                    Level mLevel = PaintableLevel.Level;
                    PaintableLevel.Dispose();
                    PaintableLevel = null;
                    mLevel.Dispose();
                }
                if (PaintableCollection != null)
                {
                    PaintableCollection.Dispose();
                    PaintableCollection = null;
                }
                if(LightingManager != null)
                {
                    LightingManager.Dispose();
                    LightingManager = null;
                }
                if(_screenShaker != null)
                {
                    _screenShaker.Dispose();
                    _screenShaker = null;
                }
            }
        }


        #endregion

    }
}
