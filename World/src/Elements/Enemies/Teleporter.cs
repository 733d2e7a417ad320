namespace World.Elements.Enemies
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GalraLin;
    using GalraLin.Events;
    using World.Elements.Events;

    /// <summary>
    /// Sends the element that ends its move on it to the next teleporter of the chain. When the
    /// next teleporter's tile is blocked, both ends report a failure and the element stays.
    /// </summary>
    public class Teleporter : Element
    {
        public event EventHandler<Element> TeleportSendingSucceeded;
        public event EventHandler TeleportSendingFailed;
        public event EventHandler<Element> TeleportReceivingSucceeded;
        public event EventHandler TeleportReceivingFailed;

        public int TeleportIndex { get; private set; }
        public bool IsFirst { get; private set; }
        public Teleporter Next { get; private set; }

        public override GameObjectKind Category => GameObjectKind.Teleporter;

        public Teleporter(int teleportIndex) : base(true)
        {
            TeleportIndex = teleportIndex;
            EventAggregator.Subscribe<LevelLoadedEventArgs>(LevelLoaded);
        }

        /// <summary>
        /// Links the teleporters in list order; the last one leads back to the first, so every
        /// teleporter of a level has somewhere to send to.
        /// </summary>
        public static void ChainTeleporters(List<Teleporter> teleporters)
        {
            for (int i = 0; i < teleporters.Count; i++)
            {
                teleporters[i].IsFirst = i == 0;
                teleporters[i].Next = teleporters.Count > 1 ? teleporters[(i + 1) % teleporters.Count] : null;
            }
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Flat: blocks neither movement nor sight.
            BlocksMovement = false;
            BlocksSight = false;
            IsFlammable = false;
        }

        /// <summary>
        /// Subscribes on level load, once the tile at MapLocation exists.
        /// </summary>
        private void LevelLoaded(LevelLoadedEventArgs e)
        {
            Level[MapLocation].PrioritizedElementFinishedMovingToTile.Add(Tile_ElementFinishedMovingToTile, (int)Category);
        }

        private void Tile_ElementFinishedMovingToTile(object sender, EventArgs e)
        {
            if (IsDestroyed || Next == null || Undo.UndoMachine.IsUndoing) return;
            // The element that came to rest here is the solid one on the tile. MoveLocation does
            // not raise this event, so a received element is not sent on again.
            Element element = Level[MapLocation].Elements.FirstOrDefault(
                t => t != this && t.BlocksMovement && !t.IsMoving && t.MapLocation == MapLocation);
            if (element == null) return;

            if (Level[Next.MapLocation].TileProperties.IsMovementBlocked)
            {
                TeleportSendingFailed?.Invoke(this, EventArgs.Empty);
                Next.TeleportReceivingFailed?.Invoke(Next, EventArgs.Empty);
                return;
            }
            element.MoveLocation(Next.MapLocation, Next.MapLocation, MovementType.Involuntary);
            TeleportSendingSucceeded?.Invoke(this, element);
            Next.TeleportReceivingSucceeded?.Invoke(Next, element);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                EventAggregator.Unsubscribe<LevelLoadedEventArgs>(LevelLoaded);
                if (Level != null)
                {
                    Level[MapLocation].PrioritizedElementFinishedMovingToTile.Remove(Tile_ElementFinishedMovingToTile);
                }
            }
            base.Dispose(disposing);
        }
    }
}
