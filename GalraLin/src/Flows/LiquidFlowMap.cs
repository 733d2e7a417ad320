/*
 * Builds one shared table that maps a hash of eight neighbour flow flags (west, north, east,
 * south, then the four diagonals) to the tile cell and rotation that draws that liquid pattern.
 * The static constructor creates the single instance, whose constructor fills the inherited
 * _flowInformationMap. Each entry goes through one of three helpers that decide how many rotated
 * copies of a cell get their own key. Those helpers then pass each key to AddFlowToDictionary,
 * which stores a FlowInformation under it.
 */
using System;

namespace GalraLin.Flows
{
    public class LiquidFlowMap : FlowMap
    {
        /// <summary>
        /// Runs once, before Instance is first read, so the table is built a single time and the
        /// private setter keeps it from being replaced.
        /// </summary>
        static LiquidFlowMap()
        {
            Instance = new LiquidFlowMap();
        }

        public static LiquidFlowMap Instance { get; private set; }

        private LiquidFlowMap()
        {
            BuildFlowSourceDictionary();
        }
        
        /// <summary>
        /// Each call gives a cell as column and row, its transparency, the west, north, east and
        /// south flags, and optional northwest, northeast, southeast and southwest flags. The
        /// helper chosen depends on how many distinct patterns the cell yields when turned.
        /// </summary>
        private void BuildFlowSourceDictionary()
        {
            AddDirectionlessFlowToDictionary(0,0,true, false,false,false,false);

            AddQuadDirectionalFlowToDictionary(1,0, true,true,false,false,false, false,false,false,false);

            // North and south only: a quarter turn gives west and east, and a half turn gives
            // north and south again, so only two keys exist.
            AddBiDirectionalFlowToDictionary(2,0,false, false,true,false,true);

            AddQuadDirectionalFlowToDictionary(3,0, true, false,false,true,true, false,false,true,false);

            AddQuadDirectionalFlowToDictionary(0,1, true, false,false,true,true, false,false,false,false);

            AddQuadDirectionalFlowToDictionary(1,1, false, true,false,true,true, false,false,true,true);

            AddQuadDirectionalFlowToDictionary(2,1, false, true,false,true,true, false,false,true,false);

            AddQuadDirectionalFlowToDictionary(3,1, false, true,false,true,true, false,false,false,true);

            AddQuadDirectionalFlowToDictionary(0,2, false, true,false,true,true, false,false,false,false);

            AddDirectionlessFlowToDictionary(1,2, false, true,true,true,true, false,false,false,false);

            AddQuadDirectionalFlowToDictionary(2,2, false, true,true,true,true, false,true,false,false);

            AddBiDirectionalFlowToDictionary(3, 2, false, true,true,true,true,  false,true,false,true);

            AddQuadDirectionalFlowToDictionary(0,3, false, true,true,true,true, false,true,true,false);

            AddQuadDirectionalFlowToDictionary(1,3, false, true,true,true,true, false,true,true,true);

            AddDirectionlessFlowToDictionary(2,3, false, true,true,true,true, true, true, true, true);
        }

        /// <summary>
        /// Adds a single key at rotation 0. It is used for patterns that look identical when
        /// turned, such as all flags off, only the four sides on, or all flags on.
        /// </summary>
        private void AddDirectionlessFlowToDictionary(int x, int y, bool hasTransparentPixels, bool westFlow, bool northFlow, bool eastFlow, bool southFlow, bool northwestFlow = false, bool northeastFlow = false, bool southeastFlow = false, bool southwestFlow = false)
        {
            int hashCode = FlowUtilities.GetFlowHashCode(westFlow, northFlow, eastFlow, southFlow, northwestFlow, northeastFlow, southeastFlow, southwestFlow);
            AddFlowToDictionary(x, y, hashCode, hasTransparentPixels, 0.0f, FlowOrientation.None, westFlow, northFlow, eastFlow, southFlow, northwestFlow, northeastFlow, southeastFlow, southwestFlow);
        }

        /// <summary>
        /// The second hash feeds north into the west slot, east into north and so on, giving the
        /// pattern seen after a quarter turn. A half turn would repeat the given flags, as with
        /// cell (3,2), whose sides are all on and whose northeast and southwest diagonals are on.
        /// </summary>
        private void AddBiDirectionalFlowToDictionary(int x, int y, bool hasTransparentPixels, bool westFlow, bool northFlow, bool eastFlow, bool southFlow, bool northwestFlow = false, bool northeastFlow = false, bool southeastFlow = false, bool southwestFlow = false)
        {
            int hashCode = FlowUtilities.GetFlowHashCode(westFlow, northFlow, eastFlow, southFlow, northwestFlow, northeastFlow, southeastFlow, southwestFlow);
            AddFlowToDictionary(x, y, hashCode, hasTransparentPixels, 0.0f, FlowOrientation.Bi, westFlow, northFlow, eastFlow, southFlow, northwestFlow, northeastFlow, southeastFlow, southwestFlow);
            hashCode = FlowUtilities.GetFlowHashCode(northFlow, eastFlow, southFlow, westFlow, northeastFlow, southeastFlow, southwestFlow, northwestFlow);
            AddFlowToDictionary(x, y, hashCode, hasTransparentPixels, -((float)Math.PI / 2), FlowOrientation.Bi, westFlow, northFlow, eastFlow, southFlow, northwestFlow, northeastFlow, southeastFlow, southwestFlow);
        }

        /// <summary>
        /// Adds four keys, one per quarter turn, all pointing at the same cell. For example, cell
        /// (1,0) with only west set gives: west-only at 0, south-only at -π/2, east-only at π, and
        /// north-only at -1.5π.
        /// </summary>
        private void AddQuadDirectionalFlowToDictionary(int x, int y, bool hasTransparentPixels, bool westFlow, bool northFlow, bool eastFlow, bool southFlow, bool northwestFlow = false, bool northeastFlow = false, bool southeastFlow = false, bool southwestFlow = false)
        {
            int hashCode = FlowUtilities.GetFlowHashCode(westFlow, northFlow, eastFlow, southFlow, northwestFlow, northeastFlow, southeastFlow, southwestFlow);
            AddFlowToDictionary(x, y, hashCode, hasTransparentPixels, 0.0f, FlowOrientation.Quad, westFlow, northFlow, eastFlow, southFlow, northwestFlow, northeastFlow, southeastFlow, southwestFlow);
            hashCode = FlowUtilities.GetFlowHashCode(northFlow, eastFlow, southFlow, westFlow, northeastFlow, southeastFlow, southwestFlow, northwestFlow);
            AddFlowToDictionary(x, y, hashCode, hasTransparentPixels, -((float)Math.PI / 2), FlowOrientation.Quad, westFlow, northFlow, eastFlow, southFlow, northwestFlow, northeastFlow, southeastFlow, southwestFlow);
            hashCode = FlowUtilities.GetFlowHashCode(eastFlow, southFlow, westFlow, northFlow, southeastFlow, southwestFlow, northwestFlow, northeastFlow);
            AddFlowToDictionary(x, y, hashCode, hasTransparentPixels, (float)Math.PI, FlowOrientation.Quad, westFlow, northFlow, eastFlow, southFlow, northwestFlow, northeastFlow, southeastFlow, southwestFlow);
            hashCode = FlowUtilities.GetFlowHashCode(southFlow, westFlow, northFlow, eastFlow, southwestFlow, northwestFlow, northeastFlow, southeastFlow);
            AddFlowToDictionary(x, y, hashCode, hasTransparentPixels, -((float)Math.PI * 1.5f), FlowOrientation.Quad, westFlow, northFlow, eastFlow, southFlow, northwestFlow, northeastFlow, southeastFlow, southwestFlow);
        }
        
        /// <summary>
        /// The stored entry keeps the cell, transparency, hash, rotation and orientation kind, so a
        /// lookup by hash yields where to draw from and how far to turn.
        /// </summary>
        private void AddFlowToDictionary(int x, int y, int hashCode, bool hasTransparentPixels, float rotation, FlowOrientation orientation,
            bool westFlow, bool northFlow, bool eastFlow, bool southFlow, bool northwestFlow, bool northeastFlow, bool southeastFlow, bool southwestFlow)
        {
            FlowInformation flowSource = new FlowInformation
            {
                X = x,
                Y = y,
                HasTransparentPixels = hasTransparentPixels,
                Hashcode = hashCode,
                Rotation = rotation,
                Orientation = orientation
            };

            _flowInformationMap.Add(hashCode, flowSource);
        }
    }
}
