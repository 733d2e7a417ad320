/*
 * Helpers for flow types: a cached list of every FlowType value, a liquid test, a neighbour-mask
 * hashcode and a one-way rule for which flow types connect. GetFlowHashCode checks four pairs of
 * adjacent sides. For each pair it adds a diagonal's hash, a side's hash or nothing, and every
 * value comes from DirectionUtilities.GetDirectionHash.
 */
using GalraLin.Maps;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace GalraLin.Flows
{
    public static class FlowUtilities
    {
        #region Static Values

        public static ReadOnlyCollection<FlowType> FlowTypes { get; private set; }

        #endregion Static Values

        #region Static Constructor

        static FlowUtilities()
        {
            // Built once, in enum declaration order, and it includes None.
            FlowTypes = new ReadOnlyCollection<FlowType>(Enum.GetValues(typeof(FlowType)).Cast<FlowType>().ToList());
        }

        #endregion Static Constructor

        #region Flow Hashcodes

        public static bool IsFlowLiquid(FlowType flowType)
        {
            // Only Water and Lava count as liquid; Mud and Ice do not.
            if (flowType == FlowType.Water || flowType == FlowType.Lava)
            {
                return true;
            }

            return false;
        }

        public static int GetFlowHashCode(
            bool westFlow,
            bool northFlow,
            bool eastFlow,
            bool southFlow,
            bool northwestFlow = false,
            bool northeastFlow = false,
            bool southeastFlow = false,
            bool southwestFlow = false)
        {
            // The diagonal flags default to false. A call that passes only the four sides
            // therefore adds a diagonal's hash for every corner between two flowing sides.
            int hashCode = 0;

            // Each block pairs one side with the side before it: South with West, West with North,
            // North with East, East with South. If both sides flow and their diagonal does not,
            // the diagonal's hash is added. Otherwise, if the side has no flow, the side's hash is
            // added. For example, with West false and the other sides true, the four blocks add
            // West, nothing, Northeast and Southeast.
            if (southFlow && westFlow && !southwestFlow)
            {
                hashCode += DirectionUtilities.GetDirectionHash(Direction.Southwest);
            }
            else if (!westFlow)
            {
                hashCode += DirectionUtilities.GetDirectionHash(Direction.West);
            }

            if (westFlow && northFlow && !northwestFlow)
            {
                hashCode += DirectionUtilities.GetDirectionHash(Direction.Northwest);
            }
            else if (!northFlow)
            {
                hashCode += DirectionUtilities.GetDirectionHash(Direction.North);
            }

            if (northFlow && eastFlow && !northeastFlow)
            {
                hashCode += DirectionUtilities.GetDirectionHash(Direction.Northeast);
            }
            else if (!eastFlow)
            {
                hashCode += DirectionUtilities.GetDirectionHash(Direction.East);
            }

            if (eastFlow && southFlow && !southeastFlow)
            {
                hashCode += DirectionUtilities.GetDirectionHash(Direction.Southeast);
            }
            else if (!southFlow)
            {
                hashCode += DirectionUtilities.GetDirectionHash(Direction.South);
            }

            return hashCode;
        }

        #endregion Flow Hashcodes

        #region Connecting

        /// <summary>
        /// Gives true for identical types. If the hierarchy is allowed, it also gives true for Mud
        /// onto Water or Ice and for Water onto Ice. The rule is one-way: Ice never connects to Mud
        /// or Water, and Lava connects only to Lava.
        /// </summary>
        public static bool FlowConnects(FlowType flowConnecting, FlowType flowToConnectTo, bool allowFlowHeirarchy = true)
        {
            // This check comes before the equality test, so None never connects, not even to None.
            if (flowToConnectTo == FlowType.None)
            {
                return false;
            }

            if (flowConnecting == flowToConnectTo)
            {
                return true;
            }

            // Passing false limits connections to exact matches only.
            if (!allowFlowHeirarchy)
            {
                return false;
            }

            if (flowConnecting == FlowType.Mud)
            {
                if (flowToConnectTo == FlowType.Water || flowToConnectTo == FlowType.Ice)
                {
                    return true;
                }
            }

            if (flowConnecting == FlowType.Water && flowToConnectTo == FlowType.Ice)
            {
                return true;
            }

            return false;
        }

        #endregion Connecting
    }
}
