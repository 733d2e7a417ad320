/*
 * Caches flags summarising a tile. They are rebuilt from its flow type and then combined across
 * its elements.
 */
using GalraLin.DataStructures;
using GalraLin.Flows;
using Microsoft.Xna.Framework;
using World.Elements;
using World.Maps;


namespace World.Maps
{
    public class TileProperties
    {
        public bool HasPushable { get; private set; }
        public bool HasPullable { get; private set; }

        public bool IsSightBlocked { get; private set; }


        public bool IsMovementBlocked { get; private set; }

        public bool IsLiquid { get; private set; }

        public bool IsSlippery { get; private set; }

        public bool IsEdible { get; private set; }

        public bool IsFlammable { get; private set; }


        public void Reset()
        {
            HasPushable = false;
            HasPullable = false;

            IsSightBlocked = false;


            IsMovementBlocked = false;

            IsLiquid = false;

            IsSlippery = false;

            IsEdible = false;

            IsFlammable = false;
        }

        /// <summary>
        /// Resetting first matters because the element pass only sets flags, apart from IsLiquid,
        /// so stale flags would otherwise persist.
        /// </summary>
        public void SetFromTile(Tile tile)
        {
            Reset();

            IsLiquid = FlowUtilities.IsFlowLiquid(tile.FlowType);
            IsSlippery = tile.FlowType == FlowType.Ice;
            
            UpdateFromTile(tile);
        }

        /// <summary>
        /// Called without SetFromTile, this only adds flags to the current state. When ignorePlayer
        /// is true, Veltatia-category elements are skipped.
        /// </summary>
        public void UpdateFromTile(Tile tile, bool ignorePlayer = false)
        {
            for (int i = 0; i < tile.Elements.Count; i++)
            {
                Element element = tile.Elements[i];
                if (!ignorePlayer || element.Category !=  GalraLin.GameObjectKind.Veltatia)
                {
                    HasPushable |= element.IsPushable;
                    HasPullable |= element.IsPullable;

                    IsSightBlocked |= element.BlocksSight;


                    IsMovementBlocked |= element.BlocksMovement;

                    // Liquid comes only from the flow, and any element that blocks liquid clears
                    // it.
                    IsLiquid &= !element.BlocksLiquid;

                    // A tile is edible when any counted element has the Food category.
                    IsEdible |= element.Category ==  GalraLin.GameObjectKind.Food;

                    IsFlammable |= element.IsFlammable;
                }
            }
        }
    }
}
