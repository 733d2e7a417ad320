using System.Linq;
using GalraLin;
using Microsoft.Xna.Framework;
using VisualCore;
using VisualCore.Events;
using VisualCore.Particles;
using World;
using World.Elements.Enemies;
using World.Elements.Player;
using Render.Actors.StretchPaintables;
using World.Elements;
using Render.Scenes;
using Render.Scenes.Events;

namespace Render.Actors
{
    /// <summary>
    /// Draws a laser beam and shakes the screen each time the turret fires.
    /// </summary>
    public class LaserTurretActor : TurretActor
    {
        public LaserBeam LaserBeam { get; private set; }

        public LaserTurretActor(LaserTurret turret, string name) : base(turret, name)
        {
        }

        public override void OnInitialized()
        {
            base.OnInitialized();
            // Clears any beam left from an earlier run.
            LaserBeam = null;
        }

        protected override void OnTurretFiring(TurretTargetState e)
        {
            base.OnTurretFiring(e);

            // Add screenshake after firing
            ShakeScreenEventArgs.Raise(ScreenShakeType.Heavy);

            Positionable end;
            // The beam ends on a Veltatia standing on the target tile, if there is one.
            Veltatia target = Turret.Level.GetTile(e.TargetLocation).Elements.OfType<Veltatia>().FirstOrDefault();
            if (target != null)
            {
                VisualManager.CueParticle(GameEvent.TargetHit, target.VisualData as PaintableObject, null);
                end = (Positionable)target.VisualData;
            }
            else
            {
                // With no Veltatia on the target tile, the end point is DistanceToTarget tiles from
                // this actor in the firing direction. For example, 3 tiles gives 3 * TileSize
                // pixels.
                end = new Positionable
                {
                    Position = this.Position + new Vector3(DirectionXNAInterop.VectorFromDirection(e.DistanceToTarget * RenderUtilities.TileSize, e.DirectionToTarget), 0f)
                };
            }

            LaserBeam = new LaserBeam("LaserBeam", this.Base, end, e.DirectionToTarget);
            // The beam is announced as created before it is initialized and activated.
            PaintableCollectionObjectCreatedEventArgs.Raise(LaserBeam, false, null, false);
            LaserBeam.Initialize();
            LaserBeam.Activate();
        }
    }
}
