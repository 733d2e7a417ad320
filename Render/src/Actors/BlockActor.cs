using System.Linq;
using Microsoft.Xna.Framework;
using GalraLin;
using VisualCore;
using VisualCore.Events;
using World;
using World.Elements;
using GameEvent = GalraLin.GameEvent;
using World.Elements.Player;
using World.Elements.Events;

namespace Render.Actors
{
    /// <summary>
    /// Visual for a stone block. Implements IExplodeable so an explosion can drop it out of view by
    /// removing its floor.
    /// </summary>
    public class BlockActor : Actor, IExplodeable
    {
        public BlockActor(World.Elements.Blocks.StoneBlock stoneBlock, string name) : base(stoneBlock, name)
        {

        }

        public override void OnInitialized()
        {
            base.OnInitialized();
            this.SortLayer = GalraLin.SortLayer.Middle;
            IsBouncy = false;
        }
        
        public override void Update(GameTime gameTime)
        {
            // Once a swimming block has sunk half a tile below the surface, it is treated as
            // landed on the bottom. Floor 0 stops further sinking, and the Sunken animation is cued
            // before the landing event.
            if (Position.Z <= -RenderUtilities.TileHalfSize && Element.SurfaceStatus == SurfaceStatus.Submerged)
            {
                Floor = 0;
                VisualManager.CueAnimation(new Cue(GameEvent.Sunken), false);
                Cue(new Cue(GameEvent.GroundTouched), this, Element.MapLocation, true);
            }

            base.Update(gameTime);
        }
        
        protected override void OnAnimationChanged()
        {
            base.OnAnimationChanged();

            // The sunk block lies flat so it sorts as part of the floor, not as an upright sprite.
            if (VisualManager.CurrentAnimation.Definition.Cue.Category == GameEvent.Sunken)
            {
                IsFlat = true;
                return;
            }

            IsFlat = false;
        }

        protected override void OnElementMovingStarted(ElementMovingStartedEventArgs e)
        {
            // Entering liquid sets Floor to int.MinValue, which removes the floor so the block
            // keeps falling until Update catches it at half a tile down.
            if (e.MovingToTile.TileProperties.IsLiquid)
            {
                Hop(Direction.None);
                Floor = int.MinValue;
            }
            else if (e.MovingToTile.Elements.Any(t => t.Category == GameObjectKind.IceBlock))
            {
                Hop(Direction.None);
                // On an ice board the block rests slightly below ground level, an eighth of a tile
                // lower.
                Floor = -RenderUtilities.TileQuarterSize / 2;
            }
            else
            {
                base.OnElementMovingStarted(e);
            }
        }

        protected override void OnElementMovingFinished(ElementMovingFinishedEventArgs e)
        {
            base.VisualManager.CueEventResponse(new Cue(GameEvent.Pushed, e.DirectionMovedFrom), this, SuppressSounds);
            TileCueEventArgs.Raise(new Cue(GameEvent.Pushed, e.DirectionMovedFrom), this, e.MovedToTile.MapLocation,
                base.SuppressSounds);

            // The tile looked up is the one the block came from, where its pusher stands.
            // BlockMount plays only when the pusher is a Veltatia or a grounded crate and the block
            // did not land in liquid.
            if (!e.MovedToTile.TileProperties.IsLiquid && Element.Level[Element.MapLocation + World.DirectionXNAInterop.PointFromDirection(e.DirectionMovedFrom)].Elements.Where(
            n => n.Category == GameObjectKind.Veltatia ||
            (n.Category == GameObjectKind.StoneBlock
                && n.SurfaceStatus == SurfaceStatus.Landed)).Any())
            {
                Cue(new Cue(GameEvent.BlocksCollided), true);
            }
        }

        protected override void OnUndoStateRequested()
        {
            // SortLayer is stored under a string key. Undo must read it back with the same key and
            // type.
            UndoStateManager.AddUndoState(this.SortLayer, "SortLayer");
            base.OnUndoStateRequested();
        }

        protected override void OnUndoing()
        {
            this.SortLayer = UndoStateManager.Undo<SortLayer>("SortLayer");

            base.OnUndoing();
        }

        public void Explode()
        {
            Floor = int.MinValue;
        }
    }
}
