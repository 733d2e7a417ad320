/*
 * A key block whose objective completes when any element on its tile has the RedLock category.
 */
using World.Elements.Blocks;
using GalraLin;
using World.Elements.Enemies;
using World.Elements.Events;
using World.Maps;

namespace World.Elements.Blocks
{ 
    public class RedKeyBlock : KeyBlockBase
    {
        public override GameObjectKind Category => GameObjectKind.RedKeyBlock;

        protected override GameObjectKind ActivatorKind => GameObjectKind.RedLock;
    }
}
