namespace World.Elements.Enemies
{
    using System;
    using GalraLin;
    using Maps;
    using Microsoft.Xna.Framework;
    using Undo;

    /// <summary>
    /// Enemy that grabs the first pullable element it sees along its facing, pulls it tile by
    /// tile up to itself and then releases it.
    /// </summary>
    public class Grib : Enemy
    {
        public event EventHandler<Element> Grabbed;
        public event EventHandler Released;

        public Element GrabbedElement { get; private set; }

        public override GameObjectKind Category => GameObjectKind.Grib;

        public Grib(Direction facing)
        {
            Facing = facing;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            GrabbedElement = null;
        }

        protected override void OnUpdating(Events.UpdatingEventArgs eventArgs)
        {
            base.OnUpdating(eventArgs);
            if (Level.IsLevelCompleted || !IsAIEnabled || UndoMachine.IsUndoing) return;

            if (GrabbedElement == null)
            {
                TryGrab();
            }
            else if (GrabbedElement.IsDestroyed || GrabbedElement.Grabber != this)
            {
                // Whatever was held is gone or was taken away.
                Release();
            }
            else if (!GrabbedElement.IsMoving)
            {
                Pull();
            }
        }

        /// <summary>
        /// Looks along the facing past the tile next to the grib, up to the first tile that blocks
        /// movement or sight; the solid element there is grabbed if it can be pulled.
        /// </summary>
        private void TryGrab()
        {
            if (Facing == Direction.None) return;
            Point step = DirectionXNAInterop.PointFromDirection(Facing);
            Point location = MapLocation + step;
            while (Level.IsPlayableLocation(location))
            {
                Tile tile = Level[location];
                if (tile.TileProperties.IsMovementBlocked || tile.TileProperties.IsSightBlocked)
                {
                    // An element next to the grib has been pulled in already.
                    if (location == MapLocation + step) return;
                    for (int i = 0; i < tile.Elements.Count; i++)
                    {
                        Element element = tile.Elements[i];
                        if (element.BlocksMovement && element.IsPullable && !element.IsMoving
                            && element.MapLocation == location && element.Grab(this))
                        {
                            GrabbedElement = element;
                            Grabbed?.Invoke(this, element);
                            return;
                        }
                    }
                    return;
                }
                location += step;
            }
        }

        private void Pull()
        {
            Direction toGrib = DirectionUtilities.GetOppositeDirection(Facing);
            if (GrabbedElement.MapLocation + DirectionXNAInterop.PointFromDirection(toGrib) == MapLocation
                || GrabbedElement.Push(toGrib, this, this) == Direction.None)
            {
                // Pulled up to the grib, or stuck on the way.
                Release();
            }
        }

        private void Release()
        {
            Element element = GrabbedElement;
            GrabbedElement = null;
            element.Release(this);
            Released?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnUndoing()
        {
            // The held element is restored by hand, because an element's own undo does not
            // restore its grabber.
            var grabbedElement = UndoStateManager.Undo<Element>(nameof(GrabbedElement));
            if (grabbedElement != GrabbedElement)
            {
                if (GrabbedElement != null)
                {
                    Release();
                }
                if (grabbedElement != null && grabbedElement.Grab(this))
                {
                    GrabbedElement = grabbedElement;
                    Grabbed?.Invoke(this, grabbedElement);
                }
            }
            base.OnUndoing();
        }

        protected override void OnUndoStateRequested()
        {
            UndoStateManager.AddUndoState(GrabbedElement, nameof(GrabbedElement));
            base.OnUndoStateRequested();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && GrabbedElement != null && Level != null)
            {
                GrabbedElement.Release(this);
                GrabbedElement = null;
            }
            base.Dispose(disposing);
        }
    }
}
