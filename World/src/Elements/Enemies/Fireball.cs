/*
 * Moves a fireball one tile at a time, 140 ms per step, in a fixed direction until it leaves the
 * map or enters a tile whose sight is blocked. Each finished move queues the next one, and each
 * started move checks the destination tile. On a blocked tile the fireball burns that tile's
 * flammable, non-submerged elements, raising ElementBurned for each, and then destroys itself. The
 * burned elements are gathered in one static list shared by every fireball and cleared after each
 * burn.
 */
using GalraLin;
using GalraLin.Maps;
using System;
using System.Collections.Generic;
using System.Linq;

namespace World.Elements.Enemies
{
    public class Fireball : Element
    {
        public event EventHandler<Element> ElementBurned;

        public Fireball() :
        base(true)
        {
            UndoStateManager.AddUndoState<bool>(true, "IsDestroyed", 0);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            BlocksSight = false;
            BlocksMovement = false;
            IsPushable = false;
            IsFlammable = false;
        }

        public override TimeSpan MoveTime { get; set; } =
            new TimeSpan(0, 0, 0, 0, milliseconds: 140);

        public override bool MovesQuietly { get => true; }

        private static List<Element> _elementsToBurnList = new List<Element>();

        protected override void OnMovingStarted(ElementMovingStartedEventArgs movingStartedEventArgs)
        {
            base.OnMovingStarted(movingStartedEventArgs);

            if (movingStartedEventArgs.MovingToTile.TileProperties.IsSightBlocked)
            {
                _elementsToBurnList.AddRange(
                    movingStartedEventArgs.MovingToTile.Elements.Where(t => t.IsFlammable && t.SurfaceStatus != SurfaceStatus.Submerged));

                for (int i = 0; i < _elementsToBurnList.Count; i++)
                {
                    var element = _elementsToBurnList[i];
                    // A Fireball element is burned only when it is the sole collected element; for
                    // example, a crate and a Fireball on the tile burn only the crate, while a
                    // lone Fireball is burned.
                    if (element.Category != GameObjectKind.Fireball ||
                        _elementsToBurnList.Count <= 1)
                    {
                        ElementBurned?.Invoke(this, _elementsToBurnList[i]);
                        _elementsToBurnList[i].Destroy(DestroyReason.Burned);
                    }
                }
                _elementsToBurnList.Clear();

                Destroy(DestroyReason.Burned);
            }
        }

        protected override void OnMovingFinished(ElementMovingFinishedEventArgs movingFinishedEventArgs)
        {
            base.OnMovingFinished(movingFinishedEventArgs);

            // Looks one step further in the same direction, so a fireball about to step off the
            // map ends with Exit instead of moving.
            var newPosition = MapLocation + DirectionXNAInterop.PointFromDirection(movingFinishedEventArgs.DirectionMovedFrom);
            if (Level.IsValidLocation(newPosition) == false)
            {
                Destroy(DestroyReason.Exit);
            }
            else
            {
                Move(movingFinishedEventArgs.DirectionMovedFrom, MovementType.Involuntary);
            }
        }

        public override GameObjectKind Category
        {
            get { return GameObjectKind.Fireball; }
        }
    }
}
