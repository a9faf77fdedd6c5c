/*
 * Stores items in a two-level dictionary keyed first by an integer index and then by SignalFlows.
 * Add creates the inner dictionary for an index on first use, and TryGetItem returns null when
 * either level has no entry.
 */
using System.Collections.Generic;

using PRIRORA.UtilsLib;


namespace PRIRORA.SolraLor
{
    public sealed class LookupByIndexAndSignalFlows<T> where T : class
    {
        private readonly Dictionary<int, Dictionary<SignalFlows, T>> NetworkIndex;

        public LookupByIndexAndSignalFlows()
        {
            this.NetworkIndex = new Dictionary<int, Dictionary<SignalFlows, T>>();
        }

        /// <summary>
        /// Returns true once the item is stored; a repeated index and SignalFlows pair fails the
        /// assert.
        /// </summary>
        public bool Add(T item, int index, SignalFlows signalFlows)
        {
            if (!this.NetworkIndex.ContainsKey(index))
            {
                this.NetworkIndex[index] = new Dictionary<SignalFlows, T>();
            }

            PriroraAssert.Assert(!this.NetworkIndex[index].ContainsKey(signalFlows),
                string.Format("Collection already contains key {0}", signalFlows));
            this.NetworkIndex[index][signalFlows] = item;

            return true;
        }

        /// <summary>
        /// For example, after Add(a, 3, X), TryGetItem(3, Y) and TryGetItem(4, X) both return null.
        /// A stored null is indistinguishable from a missing entry.
        /// </summary>
        public T TryGetItem(int index, SignalFlows signalFlows)
        {
            Dictionary<SignalFlows, T> cableSpecsByFlows;
            if (!this.NetworkIndex.TryGetValue(index, out cableSpecsByFlows))
            {
                return null;
            }

            T item;
            return cableSpecsByFlows.TryGetValue(signalFlows, out item) ? item : null;
        }
    }
}
