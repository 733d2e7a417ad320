/*
 * Makes a turret shoot fireballs at a sighted target. Each shot reuses one marker, resetting its
 * position and facing, to take a fireball from the level's fireball store. The turret then
 * announces the fireball through FireballCreated and sends it moving toward the target.
 */
using GalraLin;
using GalraLin.Maps;
using GalraLin.Turret;
using System;

namespace World.Elements.Enemies
{
    public class FlameTurret : TurretBase
    {
        public event EventHandler<Fireball> FireballCreated;

        public FlameTurret()
        {
            // One template serves every shot; Fire overwrites its map position and facing before
            // each use.
            _fireballMarker = new ElementMarker(
                    markerName: "Fireball",
                    mapX: 0, mapY: 0,
                    elementType: GameObjectKind.Fireball, direction: Direction.East,
                    colorSetIndex: 0);
        }

        private ElementMarker _fireballMarker;

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        public override GameObjectKind Category
        {
            get { return GameObjectKind.FlameTurret; }
        }

        protected override void Fire(TurretTargetState e)
        {
            base.Fire(e);

            if (e.TargetSightState == TargetSightState.Sighted)
            {
                // The fireball starts on the tile being entered while the turret moves toward the
                // target, or moves sideways to it and is more than halfway through the step. For
                // example, with the turret moving East and the target North, a ratio of 0.6 spawns
                // the fireball at the destination, but 0.4 spawns it on the current tile.
                if (IsMoving == true
                        && e.DirectionToTarget == DirectionMoving)
                {
                    _fireballMarker.X = MovingToMapLocation.X;
                    _fireballMarker.Y = MovingToMapLocation.Y;
                }
                else if (IsMoving == true
                        && DirectionUtilities.ArePerpendicular(
                            DirectionMoving,
                            e.DirectionToTarget)
                        && Math.Abs(CurrentMovementRatio.Length()) > .5f)
                {
                    _fireballMarker.X = MovingToMapLocation.X;
                    _fireballMarker.Y = MovingToMapLocation.Y;
                }
                else
                {
                    _fireballMarker.X = MapLocation.X;
                    _fireballMarker.Y = MapLocation.Y;
                }
                _fireballMarker.Facing = e.DirectionToTarget;
                var fireball = Level.FireballStore.GetFreshElement(_fireballMarker);

                FireballCreated?.Invoke(this, fireball);

                fireball.Move(e.DirectionToTarget, MovementType.Involuntary);
            }
        }
    }
}
