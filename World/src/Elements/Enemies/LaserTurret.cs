using GalraLin;
using GalraLin.Turret;
using System.Linq;
using World.Elements.Player;

namespace World.Elements.Enemies
{
    /// <summary>
    /// Turret whose shot reaches the sighted player at once and electrocutes it.
    /// </summary>
    public class LaserTurret : TurretBase
    {
        public override GameObjectKind Category
        {
            get { return GameObjectKind.Turret; }
        }

        protected override void Fire(TurretTargetState e)
        {
            // Listeners of the firing event see the player still standing on the target tile.
            base.Fire(e);

            if (e.TargetSightState == TargetSightState.Sighted)
            {
                Veltatia target = Level.GetTile(e.TargetLocation).Elements.OfType<Veltatia>().FirstOrDefault();
                if (target != null)
                {
                    target.Destroy(DestroyReason.Electrocuted);
                }
            }
        }
    }
}
