/*
 * Actor for a turret's base that shares the turret element and sets SuppressSounds.
 */
using GalraLin;
using World.Elements.Enemies;

namespace Render.Actors
{
  public class TurretBaseActor : Actor
  {

    public TurretBaseActor(TurretBase turret, string name) : base(turret, name)
    {

      SuppressSounds = true;
    }

    public override void Hop(Direction direction = Direction.None)
    {
      base.Hop(direction);
    }


  }
}
