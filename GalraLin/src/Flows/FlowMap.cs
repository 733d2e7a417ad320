/*
 * Read-only dictionary from int keys to FlowInformation. It is backed by a private dictionary that
 * the protected constructor creates, so only derived classes can be instantiated. Count, Values
 * and both enumerators read straight from that dictionary.
 */
using System.Collections;
using System.Collections.Generic;

namespace GalraLin.Flows
{
    public abstract partial class FlowMap : IReadOnlyDictionary<int, FlowInformation>
    {
        #region Public Properties

        public int Count
        {
            get
            {
                return _flowInformationMap.Count;
            }
        }

        public IEnumerable<FlowInformation> Values
        {
            get
            {
                return _flowInformationMap.Values;
            }
        }

        #endregion Public Properties

        #region Constructors

        protected FlowMap()
        {
            // Created empty here; entries come only from derived classes, because this surface
            // exposes no setter.
            _flowInformationMap = new Dictionary<int, FlowInformation>();
        }

        #endregion Constructors

        #region IEnumerable Implementation

        public IEnumerator<KeyValuePair<int, FlowInformation>> GetEnumerator()
        {
            return _flowInformationMap.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator yields the same pairs, but boxed as objects.
            return _flowInformationMap.GetEnumerator();
        }

        #endregion IEnumerable Implementation
    }
}
