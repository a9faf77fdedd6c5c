using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// A dictionary whose values are also kept in the order their keys were first added, so
    /// that enumerating <see cref="Values"/> gives the items in insertion order.
    /// </summary>
    public class IndexedDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> m_items = new Dictionary<TKey, TValue>();
        private readonly List<TKey> m_order = new List<TKey>();

        public IndexedDictionary()
        {
        }

        /// <summary>
        /// Holds the entries of <paramref name="items"/> in the order they enumerate; null gives
        /// an empty dictionary.
        /// </summary>
        public IndexedDictionary(IDictionary<TKey, TValue> items)
        {
            if (items == null)
                return;
            foreach (var item in items)
                this[item.Key] = item.Value;
        }

        public int Count => m_order.Count;

        /// <summary>
        /// The values in the order their keys were first added.
        /// </summary>
        public IEnumerable<TValue> Values => m_order.Select(key => m_items[key]).ToArray();

        /// <summary>
        /// Setting an existing key replaces its value and keeps its place.
        /// </summary>
        public TValue this[TKey key]
        {
            get { return m_items[key]; }
            set
            {
                if (!m_items.ContainsKey(key))
                    m_order.Add(key);
                m_items[key] = value;
            }
        }

        public bool ContainsKey(TKey key) => m_items.ContainsKey(key);

        public bool TryGetValue(TKey key, out TValue value) => m_items.TryGetValue(key, out value);

        public bool Remove(TKey key)
        {
            if (!m_items.Remove(key))
                return false;
            m_order.Remove(key);
            return true;
        }

        /// <summary>
        /// A copy of the entries as a plain dictionary.
        /// </summary>
        public Dictionary<TKey, TValue> ToDictionary() => new Dictionary<TKey, TValue>(m_items);
    }
}
