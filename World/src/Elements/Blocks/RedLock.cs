using GalraLin;
using GalraLin.Events;
using World.Elements.Events;
using System.Linq;

namespace World.Elements.Blocks
{
    /// <summary>
    /// A RedLock is an objective that is completed when a RedKeyBlock is moved
    /// on top of the lock. This allows a level editor to designate the RedLock location
    /// (to be used as a GoalBlock) and to place other block in the level that must all
    /// be moved on top of the GoalBlock in order to complete the level.
    /// </summary>
    public class RedLock : LockBase
    {
        /// <summary>
        /// The Category of the RedLock is GameObjectKind.RedLock.
        /// This value comes from the enum in GalraLin.
        /// </summary>
        public override GameObjectKind Category => GameObjectKind.RedLock;
        /// <summary>
        /// Since extending the LockBase will require an ActivatorKind property.
        /// That property can be overridden with the value that represents the material
        /// from the enum in GameObjectKind.
        /// </summary>
        public override GameObjectKind ActivatorKind => GameObjectKind.RedKeyBlock;
    }
}
