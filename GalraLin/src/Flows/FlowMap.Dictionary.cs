/*
 * Exposes a read-only view of the flow records that FlowMap keeps by flow hash, with each member
 * passing straight through to the protected dictionary.
 */
using System.Collections.Generic;

namespace GalraLin.Flows
{
    public abstract partial class FlowMap
    {
        /// <summary>
        /// Flow records keyed by the flow hash of their connection pattern.
        /// </summary>
        protected Dictionary<int, FlowInformation> _flowInformationMap;

        /// <summary>
        /// These are the dictionary's live keys, so changing the map while they are being
        /// enumerated throws InvalidOperationException.
        /// </summary>
        public IEnumerable<int> Keys
        {
            get
            {
                return _flowInformationMap.Keys;
            }
        }

        /// <summary>
        /// A hash with no record throws KeyNotFoundException here; use ContainsKey or TryGetValue
        /// first when the key may be absent.
        /// </summary>
        public FlowInformation this[int key]
        {
            get
            {
                return _flowInformationMap[key];
            }
        }

        public bool ContainsKey(int key)
        {
            return _flowInformationMap.ContainsKey(key);
        }

        public bool TryGetValue(int key, out FlowInformation value)
        {
            return _flowInformationMap.TryGetValue(key, out value);
        }
    }
}
