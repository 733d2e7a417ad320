/*
 * Paints a map tile. It places itself at the tile's pixel position, collects the flow overlays
 * that apply to the tile's flow type, and cues its first animation from where the tile sits
 * relative to the level and playable bounds. The constructor and OnRecycled both recompute
 * position and overlays, while OnInitialized picks the starting direction. When the visual
 * definition has cues outside Idle, an UndoStateManager records the current cue on request and
 * restores it on undo. Dispose detaches that manager and releases it.
 */
using GalraLin;
using GalraLin.Flows;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using VisualCore.Definitions;
using World;
using World.Maps;
using World.Undo;

namespace VisualCore.Painting
{
    /// <summary>
    /// Paints one map tile and its flow overlays, and keeps its current cue undoable when it has
    /// cues beyond the Idle category.
    /// </summary>
    public class PaintableTile : PaintableObject, System.IDisposable
    {
        public Tile Tile { get; private set; }
        public PaintableFlowStack Flows
        {
            get
            { return this._flowStack; }
        }

        protected UndoStateManager UndoStateManager { get; private set; }

        public PaintableTile(Tile tile, Level level, FlowPaintableSourceRetriever flowSources, string name) : base(name)
        {
            Tile = tile;
            // Links the tile back to this painter, so code holding the Tile can reach its visuals.
            this.Tile.VisualData = this;
            this._level = level;
            this._flowSources = flowSources;
            this._neighboringTiles = this._level.GetAllNeighboringTiles(Tile);
            // Anchors the painter at the horizontal centre and bottom edge of the tile, in pixels.
            this.Position = new Vector3(RenderUtilities.GetPixelLocationFromTileLocation(Tile.MapLocation.X) + RenderUtilities.TileHalfSize,
                                         RenderUtilities.GetPixelLocationFromTileLocation(Tile.MapLocation.Y) + RenderUtilities.TileSize - 0,
                                         0);
            this.FindFlowSources();
        }

        public override void LoadFromDefinition(VisualDefinition definition)
        {
            base.LoadFromDefinition(definition);

            // Undo state is only created when a cue outside the Idle category exists; tiles with
            // only Idle cues never change animation in a way that needs undoing, so
            // UndoStateManager may stay null.
            if (this.VisualManager.GetAnimationCues().Any(t => t.Category != GameEvent.Idle))
            {
                this.UndoStateManager = new UndoStateManager();
                this.UndoStateManager.UndoStateAddRequested += UndoStateManager_UndoStateAddRequested;
                this.UndoStateManager.Undoing += UndoStateManager_Undoing;
            }
        }

        public override void OnInitialized()
        {
            base.OnInitialized();

            var tileLocation = this.Tile.MapLocation;
            // Widths and heights are reduced by one so that Right and Bottom equal the last tile
            // index: with SizeX 20, levelBounds spans X 0 to 19. The playable bounds are treated
            // the same way.
            var levelBounds = new Rectangle(0, 0, this._level.LevelDefinition.SizeX - 1, this._level.LevelDefinition.SizeY - 1);
            var playableBounds = new Rectangle(this._level.LevelDefinition.PlayableBounds.Left, this._level.LevelDefinition.PlayableBounds.Top,
                                               this._level.LevelDefinition.PlayableBounds.Width - 1, this._level.LevelDefinition.PlayableBounds.Height - 1);
            Direction direction = DirectionXNAInterop.GetTileDirection(ref tileLocation, ref levelBounds, ref playableBounds);

            this.VisualManager.CueAnimation(direction);
        }

        public override void OnRecycled()
        {
            base.OnRecycled();

            // Same position as in the constructor, recomputed along with the overlays when the
            // painter is reused.
            this.Position = new Vector3(RenderUtilities.GetPixelLocationFromTileLocation(Tile.MapLocation.X) + RenderUtilities.TileHalfSize,
                         RenderUtilities.GetPixelLocationFromTileLocation(Tile.MapLocation.Y) + RenderUtilities.TileSize - 0, 0);
            this.FindFlowSources();
        }

        private void FindFlowSources()
        {
            // Clearing first lets this run again on recycle. The hierarchy order is the stacking
            // order, so an opaque overlay found later hides the ones found before it.
            this.Flows.Clear();
            foreach (FlowType flowType in FlowPaintableSourceRetriever.FlowHeirarchies[(int)this.Tile.FlowType])
            {
                var flowOverlay = this._flowSources.GetFlowAnimation(this._level.GetFlowHashCode(Tile, flowType), flowType);

                // Flow types that have no overlay for this tile are skipped.
                if (flowOverlay != null)
                {
                    this.Flows.Add(flowOverlay);
                }
            }
        }

        private void UndoStateManager_UndoStateAddRequested(object sender, System.EventArgs e)
        {
            // Saves the cue of the animation now playing under the key Cue, the same key the
            // Undoing handler reads back.
            this.UndoStateManager.AddUndoState(this.VisualManager.CurrentAnimation.Definition.Cue, "Cue");
        }

        private void UndoStateManager_Undoing(object sender, System.EventArgs e)
        {
            Cue cue = this.UndoStateManager.Undo<Cue>("Cue");
            // Cues again only when the restored cue differs from the one playing, so an unchanged
            // cue is not cued a second time.
            if (!this.VisualManager.CurrentAnimation.Definition.Cue.Equals(cue))
            {
                this.Cue(cue, true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The manager is null for tiles with only Idle cues and after a first Dispose, so
                // both cases skip this block. Handlers are detached before the manager is
                // disposed, so it keeps no references back to this tile.
                if (this.UndoStateManager != null)
                {
                    this.UndoStateManager.UndoStateAddRequested -= UndoStateManager_UndoStateAddRequested;
                    this.UndoStateManager.Undoing -= UndoStateManager_Undoing;

                    this.UndoStateManager.Dispose();
                    this.UndoStateManager = null;
                }

                if (this._neighboringTiles != null)
                {
                    this._neighboringTiles = null;
                }
            }

            base.Dispose(disposing);
        }

        private FlowPaintableSourceRetriever _flowSources;
        private List<Tile> _neighboringTiles;
        private PaintableFlowStack _flowStack = new PaintableFlowStack();
        private Level _level;
    }
}
