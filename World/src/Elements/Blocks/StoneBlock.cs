using GalraLin;
using GalraLin.Events;
using System.Linq;
using World.Maps;

namespace World.Elements.Blocks
{
    /// <summary>
    /// A StoneBlock is essentially a floor tile, it is a non-interactive, passive block.
    /// However, the act of being able to get on top of it or push or pull it is cool.
    /// 
    /// It can be a sliding puzzle with water (you can push a block onto solid land, 
    /// but if you push it onto water, it needs to go into "Air" mode and become floppy).
    /// </summary>
    public class StoneBlock : Element
    {
        /// <summary>
        /// The category of the StoneBlock is GameObjectKind.StoneBlock. The category
        /// is used to determine the asset name that will be used to load the asset.
        /// So each level element must have an asset to apply to it.
        /// </summary>
        public override GameObjectKind Category => GameObjectKind.StoneBlock;

        /// <summary>
        /// The parameter in the constructor for Element asks if it is an "executable" element, meaning
        /// that it does something when the navigation, speed, cost, and other state values are fetched
        /// during pathfinding or other time when a pathmap is generated.
        /// </summary>
        public StoneBlock() : base(true)
        {
        }

        /// <summary>
        /// This method allows you to setup the meta-data of the normal stone block, suitable for
        /// placement on land or in water.
        /// </summary>        
        protected override void OnInitialized()
        {
            base.OnInitialized();
            IsFlammable = false;
            // The block starts out pushable and pullable. Landing in water or beside a
            // KeyFloppyBlock clears both flags again.
            IsPullable = IsPushable = true;
            BlocksLiquid = false;
            // This subscription is balanced in Dispose. The handler body is empty, so it has no
            // effect on state.
            UndoStateManager.UndoFinished += UndoStateManager_UndoFinished;
        }

        private void UndoStateManager_UndoFinished(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// When the StoneBlock undoes, it will restore its prior SurfaceStatus and
        /// derive IsPushable, IsPullable and the blocking flags from it and from
        /// the elements on its tile. These pieces of object state
        /// are used for evaluation in other classes.
        /// </summary>
        protected override void OnUndoing()
        {
            // The key "SurfaceStatus" must match the one used in OnUndoStateRequested, or the
            // restore cannot find the saved value.
            SurfaceStatus = UndoStateManager.Undo<SurfaceStatus>("SurfaceStatus");

            // The water flags are applied before base.OnUndoing, so the base undo already sees a
            // sunk block that can be walked over.
            if (SurfaceStatus == SurfaceStatus.Submerged)
            {
                BlocksLiquid = true;
                IsPushable = false;
                IsPullable = false;
                BlocksSight = false;
                BlocksMovement = false;
            }

            base.OnUndoing();

            // This check runs after the base undo, so it uses the restored position. A
            // KeyFloppyBlock on the tile wins over the water state and makes the block solid but
            // immovable.
            if (Level[MapLocation].Elements.Any(t => t.Category == GameObjectKind.KeyFloppyBlock))
            {
                BlocksLiquid = false;
                IsPushable = false;
                IsPullable = false;
                BlocksSight = true;
                BlocksMovement = true;
            }
            else if (SurfaceStatus != SurfaceStatus.Submerged)
            {
                BlocksLiquid = false;
                IsPushable = true;
                IsPullable = true;
                BlocksSight = true;
                BlocksMovement = true;
            }
            // Tile states are recomputed once all flags are final, so pathing sees the restored
            // block.
            Level[MapLocation].UpdateTileStates(false);
        }

        /// <summary>
        /// Save the SurfaceStatus object state before moving elements or
        /// performing other commands that could cause the StoneBlock to change state. This object
        /// state can be undone using control-z.
        /// </summary>
        protected override void OnUndoStateRequested()
        {
            UndoStateManager.AddUndoState(SurfaceStatus, "SurfaceStatus");
            base.OnUndoStateRequested();
        }

        /// <summary>
        /// When a StoneBlock starts moving, if it moves onto liquid
        /// that is not solid, the block's status within the GameMap 
        /// becomes Submerging. Based on this status, the block will no 
        /// longer be able to be pushed until it is able to lay on a 
        /// surface again.
        /// </summary>        
        protected override void OnMovingStarted(ElementMovingStartedEventArgs movingStartedEventArgs)
        {
            if (movingStartedEventArgs.MovingToTile.TileProperties.IsLiquid)
            {
                // Submerging lasts only for the move itself. OnMovingFinished sets Submerged once the
                // block lands on liquid.
                SurfaceStatus = SurfaceStatus.Submerging;
            }
            base.OnMovingStarted(movingStartedEventArgs);
        }

        /// <summary>
        /// When the StoneBlock has finished moving, it can be evaluated to determine the current
        /// state of the tile the StoneBlock is located on. If it is a liquid, then the SurfaceStatus
        /// is changed to Submerged and the block becomes floppy and doesn't block sight or movement.
        /// 
        /// Also, if the tile it moved onto holds a floppy block, it can no longer be pushed or pulled.
        /// </summary>
        protected override void OnMovingFinished(ElementMovingFinishedEventArgs movingFinishedEventArgs)
        {
            if(movingFinishedEventArgs.MovedToTile.TileProperties.IsLiquid)
            {
                BlocksLiquid = true;
                IsPushable = false;
                IsPullable = false;
                BlocksSight = false;
                BlocksMovement = false;
                // A sunk block stops being movable and no longer blocks sight or movement, which
                // is what lets other elements cross the water on it. SurfaceStatus is set last,
                // after all the flags.
                SurfaceStatus = SurfaceStatus.Submerged;
            }
            else if (movingFinishedEventArgs.MovedToTile.Elements.Any(t => t.Category == GameObjectKind.KeyFloppyBlock))
            {
                IsPushable = false;
                IsPullable = false;
            }
            base.OnMovingFinished(movingFinishedEventArgs);
        }

        /// <summary>
        /// Unsubscribe from the UndoStateManager UndoFinished event if the StoneBlock is being disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // UndoStateManager can be null if the block is disposed before it was initialized.
            if (disposing && UndoStateManager != null)
            {
                UndoStateManager.UndoFinished -= UndoStateManager_UndoFinished;
            }
            base.Dispose(disposing);
        }
    }
}
