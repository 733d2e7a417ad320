/*
 * Turns a level element into its on-screen figure by testing the element's category against a
 * chain of kinds and calling the matching actor constructor with the element cast to its model
 * type. Each kind appears in only one branch, so the order of the tests does not change the
 * result.
 */
using World.Elements;
using World.Elements.Blocks;
using World.Elements.Enemies;
using World.Elements.Player;
using GalraLin.Maps;
using VisualCore;

namespace Render.Actors
{
    /// <summary>
    /// Picks the actor class from the element's category. Unknown categories get a plain Actor.
    /// </summary>
    public static class ActorFactory
    {
        /// <summary>
        /// Every constructor reached here hooks the element's events and sets Element.VisualData to
        /// the new figure, so calling this twice for one element leaves two subscribed figures with
        /// only the second referenced; call it once per element. A null marker fails only in the
        /// branches that read its Name.
        /// </summary>
        public static PaintableObject CreateActor(Element element, ElementMarker marker)
        {
            if (element.Category == GalraLin.GameObjectKind.Veltatia)
            {
                // The "as" casts give null when an element's type does not match its category, and
                // that null goes to the constructor.
                return new VeltatiaActor(element as Veltatia);
            }
			else if (element.Category == GalraLin.GameObjectKind.Egg)
			{
				return new EggActor(element as Egg);
			}
			else if (element.Category == GalraLin.GameObjectKind.Nest)
			{
				return new NestActor(element as Nest);
			}
			else if (element.Category == GalraLin.GameObjectKind.Food)
			{
				// Some actors take the marker's name and others use a fixed one, so marker is only
				// read for those branches.
				return new FoodActor(element as Food, marker.Name);
			}
			else if(element.Category == GalraLin.GameObjectKind.Jail)
			{
				return new JailActor(element as Jail);
			}
			else if (element.Category == GalraLin.GameObjectKind.TalteroNPC)
			{
				return new TalteroNPCActor(element as TalteroNPC, marker.Name);
			}
			else if (element.Category == GalraLin.GameObjectKind.StoneBlock)
			{				
				 return new BlockActor(element as StoneBlock, marker.Name);
			}
			else if (element.Category == GalraLin.GameObjectKind.BlueKeyBlock || element.Category == GalraLin.GameObjectKind.RedKeyBlock)
			{
				 // Both key colours go to one actor class through their shared KeyBlockBase type,
				 // so this branch does not tell red from blue.
				 return new KeyBlockActor(element as KeyBlockBase, marker.Name);
			}
			else if (element.Category == GalraLin.GameObjectKind.BlueLock || element.Category == GalraLin.GameObjectKind.RedLock)
			{
				 // Both lock colours likewise share LockActor through LockBase.
				 return new LockActor(element as LockBase, marker.Name);
			}
			else if (element.Category == GalraLin.GameObjectKind.Turret)
			{
				return new LaserTurretActor(element as LaserTurret, marker.Name);
			}
            else if (element.Category == GalraLin.GameObjectKind.FlameTurret)
            {
                return new FlameTurretActor(element as FlameTurret, marker.Name);
            }
			else if (element.Category == GalraLin.GameObjectKind.Grib)
			{
				return new GribActor(element as Grib, marker.Name);
			}
			else if (element.Category == GalraLin.GameObjectKind.Guard)
			{
				return new GuardActor(element as Guard, marker.Name);
			}
			else if (element.Category == GalraLin.GameObjectKind.Bollard)
			{
				return new BollardActor(element as Bollard);
			}
            else if (element.Category == GalraLin.GameObjectKind.PowerButton)
            {
                return new PowerButtonActor(element as PowerButton);
            }
            else if (element.Category == GalraLin.GameObjectKind.AlarmButton)
            {
                // AlarmButtonActor passes the fixed name AlarmButton to its base, so the marker is
                // not read here, and it also listens for the button's alarm.
                return new AlarmButtonActor(element as AlarmButton);
            }
            else if (element.Category == GalraLin.GameObjectKind.Squab)
            {
                return new SquabActor(element as Squab);
            }
            else if (element.Category == GalraLin.GameObjectKind.Conveyor)
            {
                return new ConveyorActor(element as Conveyor);
            }
            else if (element.Category == GalraLin.GameObjectKind.SnapTrap)
            {
                return new SnapTrapActor(element as SnapTrap);
            }
            else if (element.Category == GalraLin.GameObjectKind.Fan)
            {
                return new FanActor(element as Fan);
            }
			else if (element.Category == GalraLin.GameObjectKind.BaseBuilding)
			{
				// Besides the marker name, this figure follows the building's heat level and shows
				// the coldest packing cue right after initialization.
				return new BaseBuildingActor(element as BaseBuilding, marker.Name);
			}
			else if (element.Category == GalraLin.GameObjectKind.Teleporter)
			{
				return new TeleporterActor(element as Teleporter);
			}
			else if (element.Category == GalraLin.GameObjectKind.FactoryProduct)
			{
				return new FactoryProductActor(element as FactoryProduct, marker.Name);
			}
			else if (element.Category == GalraLin.GameObjectKind.Singularity)
			{
				return new SingularityActor(element as Singularity);
			}
			else
			{
				// The fallback figure still gets every Actor behaviour: scripted commands, moves,
				// destruction, global events at its tile, and undo snapshots when the element can
				// undo.
				return new Actor(element, marker.Name);
			}
        }
    }
}
