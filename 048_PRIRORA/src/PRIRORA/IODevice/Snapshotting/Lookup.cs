/*
 * Stores values by key and creates them on demand. Update adds a missing entry from the factory
 * and then runs the action on it, while Access runs the action only when the key already exists.
 * IndexedSnapshotLookup fixes the types to uint keys and Snapshot values and registers them for
 * serialization. It also serializes only snapshots that hold data.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;
using System.Runtime.Serialization;
using System.Linq;
using PRIRORA.UtilsLib.Collections;


namespace PRIRORA.IODevice.Snapshotting
{
    #region Lookup

	[DataContract]
    public class Lookup<TKey, TValue> : Lookup
    {
        /// <summary>
        /// May be null, in which case Update falls back to Activator.CreateInstance.
        /// </summary>
        private readonly Func<TValue> m_newValue;

        protected Dictionary<TKey, TValue> m_valueByKey = new Dictionary<TKey, TValue>();

        public Lookup(Func<TValue> valueFactory)
        {
            m_newValue = valueFactory;
        }

        public bool HasData => m_valueByKey.Count > 0;

        public bool Access(TKey key, Action<TValue> valueAction)
        {
            if (!m_valueByKey.TryGetValue(key, out TValue value))
                return false;
            valueAction(value);
            return true;
        }

        public void Update(TKey key, Action<TValue> valueAction)
        {
            // For example, Update(5, a) on an empty lookup stores a new value under 5, and a
            // second Update(5, b) reuses that same entry.
            if (!m_valueByKey.TryGetValue(key, out TValue newValue))
                m_valueByKey[key] = newValue = m_newValue != null ? m_newValue() : Activator.CreateInstance<TValue>();
            valueAction(newValue);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                    m_valueByKey.Clear();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
	#endregion // Lookup

	#region IndexedSnapshotLookup

	[DataContract]
	public class IndexedSnapshotLookup : Lookup<uint, Snapshot>
	{

		/// <summary>
		/// Runs before first use, so the types are registered before the serializer asks
		/// GetKnownTypes.
		/// </summary>
		static IndexedSnapshotLookup()
		{
			AddKnownTypes(
				typeof(IndexedSnapshotLookup),
				typeof(Snapshot)
                );
		}

		public IndexedSnapshotLookup()
			: base(() => new Snapshot())
		{

		}

		[DataMember]
		private Dictionary<uint,Snapshot> SnapshotsByIndex
		{
			// Empty snapshots are filtered out, so a key touched by Update but never filled is not
			// written.
			get => m_valueByKey.Where(x => x.Value.HasData).ToDictionary(x => x.Key, x => x.Value);
			// The data contract serializer skips constructors and field initializers, so this
			// setter is what gives a deserialized instance its dictionary.
			set => m_valueByKey = new Dictionary<uint, Snapshot>(value);
		}
	}
    #endregion // IndexedSnapshotLookup
}
