/*
 * Turns level markers into live map elements. CreateElement reads the marker's Kind, walks an
 * if-else chain of kind tests in order, and returns a newly constructed element from the first
 * branch that matches. Most branches call a parameterless constructor. A few pass on one marker
 * field: Name for Veltatia, Facing for Grib and Conveyor, and Index for Teleporter. The
 * PlayerController given to the constructor is the only state the factory keeps, and it is read
 * only when a Veltatia is built. After constructing the element, the factory makes no further
 * calls on it, so placing it in a level is left to the caller.
 */
using System;
using System.Linq;
using GalraLin;
using GalraLin.Maps;
using World.Elements.Player;
using World.Elements.Enemies;
using World.Elements.Blocks;
using World.Elements.Obstacles;

namespace World.Elements
{
    /// <summary>
    /// Builds one map element for each level marker, choosing the concrete type from the marker's
    /// Kind.
    /// </summary>
    public class ElementFactory
    {
        /// <summary>
        /// Handed to every Veltatia this factory creates, so all player characters share one
        /// controller.
        /// </summary>
        public PlayerController PlayerController { get; private set; }

        /// <summary>
        /// The controller is stored as given, with no null check. It is never replaced afterwards,
        /// because the setter is private and only this constructor assigns it.
        /// </summary>
        public ElementFactory(PlayerController playerController)
        {
            PlayerController = playerController;
        }

        /// <summary>
        /// Returns null for any kind not listed here, so callers must be ready to skip a null
        /// element.
        /// </summary>
        public Element CreateElement(ElementMarker elementMarker)
        {
            // Each branch re-reads elementMarker.Kind. A null marker throws NullReferenceException
            // here, before any element is built.
            if (elementMarker.Kind == GameObjectKind.Fireball)
            {
                return new Fireball();
            }
            else if (elementMarker.Kind == GameObjectKind.Veltatia)
            {
                // Only this branch reads the marker's Name. PlayerCharacterUtilities turns it into
                // the PreferredCharacter that the new Veltatia uses when asking the shared
                // controller for its next move.
                return new Veltatia(PlayerController, PlayerCharacterUtilities.GetPlayerCharacterFromName(elementMarker.Name));
            }
            else if (elementMarker.Kind == GameObjectKind.Egg)
            {
                return new Egg();
            }
            else if (elementMarker.Kind == GameObjectKind.Nest)
            {
                // When an Egg finishes a move, it looks for a Nest on the tile, and finding one
                // fixes the egg in place.
                return new Nest();
            }
            else if (elementMarker.Kind == GameObjectKind.Food)
            {
                return new Food();
            }
            else if (elementMarker.Kind == GameObjectKind.Jail)
            {
                // No taltero is passed in, because once the Jail is registered with a level it
                // creates and owns its own TalteroNPC.
                return new Jail();
            }
            else if (elementMarker.Kind == GameObjectKind.TalteroNPC)
            {
                return new TalteroNPC();
            }
            else if (elementMarker.Kind == GameObjectKind.StoneBlock)
            {
                return new StoneBlock();
            }
            else if (elementMarker.Kind == GameObjectKind.BlueKeyBlock)
            {
                return new BlueKeyBlock();
            }
            else if (elementMarker.Kind == GameObjectKind.RedKeyBlock)
            {
                return new RedKeyBlock();
            }
            else if (elementMarker.Kind == GameObjectKind.BlueLock)
            {
                return new BlueLock();
            }
            else if (elementMarker.Kind == GameObjectKind.RedLock)
            {
                return new RedLock();
            }
            else if (elementMarker.Kind == GameObjectKind.Tree)
            {
                return new Tree();
            }
            else if (elementMarker.Kind == GameObjectKind.Rock)
            {
                return new Rock();
            } 
            else if (elementMarker.Kind == GameObjectKind.Turret)
            {
                // The Turret kind yields a LaserTurret, while flame turrets have their own
                // FlameTurret kind below.
                return new LaserTurret();
            }
            else if (elementMarker.Kind == GameObjectKind.FlameTurret)
            {
                return new FlameTurret();
            }
            else if (elementMarker.Kind == GameObjectKind.Grib)
            {
                // Grib and Conveyor keep the marker's facing; the other kinds set their own facing
                // or have none.
                return new Grib(elementMarker.Facing);
            }
            else if (elementMarker.Kind == GameObjectKind.Conveyor)
            {
                return new Conveyor(elementMarker.Facing);
            }
            else if (elementMarker.Kind == GameObjectKind.Guard)
            {
                return new Guard();
            }
            else if (elementMarker.Kind == GameObjectKind.PowerButton)
            {
                return new PowerButton();
            }
            else if (elementMarker.Kind == GameObjectKind.AlarmButton)
            {
                return new AlarmButton();
            }
            else if (elementMarker.Kind == GameObjectKind.Bollard)
            {
                return new Bollard();
            }
            else if (elementMarker.Kind == GameObjectKind.Squab)
            {
                return new Squab();
            }
            else if (elementMarker.Kind == GameObjectKind.SnapTrap)
            {
                return new SnapTrap();
            }
            else if (elementMarker.Kind == GameObjectKind.Fan)
            {
                return new Fan();
            }
            else if (elementMarker.Kind == GameObjectKind.BaseBuilding)
            {
                return new BaseBuilding();
            }
            else if (elementMarker.Kind == GameObjectKind.Teleporter)
            {
                // The marker index goes to the teleporter, which otherwise has nothing to tell one
                // teleporter from another.
                return new Teleporter(elementMarker.Index);
            }
            else if (elementMarker.Kind == GameObjectKind.FactoryProduct)
            {
                return new FactoryProduct();
            }
            else if (elementMarker.Kind == GameObjectKind.Singularity)
            {
                return new Singularity();
            }
            else if (elementMarker.Kind == GameObjectKind.Generic)
            {
                // The Generic kind maps to CutSceneElement rather than to a type of the same name.
                return new CutSceneElement();
            } 

            // Unmatched kinds fall through every test to here, so a kind without a branch yields
            // null with nothing else reported.
            return null;
        }
    }
}
