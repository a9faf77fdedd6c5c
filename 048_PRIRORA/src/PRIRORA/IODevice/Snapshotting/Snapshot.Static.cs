/*
 * Holds a set of values keyed by arbitrary objects, with every access guarded by a lock on the
 * dictionary. It is serialized by data contract. A static known-type registry, like the one in
 * Lookup, lets the serializer handle the runtime types stored as keys and values, and those types
 * must be registered through AddKnownTypes. Reads either copy the dictionary or return one typed
 * value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.IODevice.Snapshotting
{

    [DataContract]
    [KnownType("GetKnownTypes")]
    public class Snapshot
    {
        private static readonly HashSet<Type> ms_knownTypes = new HashSet<Type>();

        [DataMember]
        private Dictionary<object, object> m_valuesByKey = new Dictionary<object, object>();

        public Snapshot()
        {
        }


        public static void AddKnownTypes(params Type[] types)
        {
            lock (ms_knownTypes)
            {
                ms_knownTypes.AddRange(types);
            }
        }

        public static IEnumerable<Type> GetKnownTypes()
        {
            lock (ms_knownTypes)
                return ms_knownTypes;
        }

        /// <summary>
        /// Field initializers don't run on deserialization, so stored data lacking this member
        /// would leave the field null. That would break every later lock, and this method restores
        /// an empty dictionary instead.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialization_CleanUp(StreamingContext context)
        {
            if (m_valuesByKey == null)
            {
                m_valuesByKey = new Dictionary<Object, Object>();
            }
        }

        public Dictionary<Object, Object> ValuesByKey
        {
            get
            {
                // Returns a copy taken under the lock, so changing it leaves the snapshot
                // untouched.
                lock (m_valuesByKey)
                    return new Dictionary<object, object>(m_valuesByKey);
            }
        }

        public bool HasData
        {
            get
            {
                lock (m_valuesByKey)
                    return m_valuesByKey.Count > 0;
            }
        }

        public void UpdateValue(object key, object value)
        {
            lock (m_valuesByKey)
                m_valuesByKey[key] = value;
        }

        public object GetValue(object key)
        {
            lock (m_valuesByKey)
            {
                // A missing key and a stored null both come back as null; use the generic overload
                // to tell them apart.
                return m_valuesByKey.TryGetValueOrDefault(key, null);
            }
        }

        public bool GetValue<TValue>(object key, out TValue typedValue)
        {
            lock (m_valuesByKey)
            {
                if (!m_valuesByKey.TryGetValue(key, out object value))
                {
                    typedValue = default(TValue);
                    return false;
                }

                // A stored value of another type makes this cast throw InvalidCastException rather
                // than return false.
                typedValue = (TValue)value;
                return true;
            }
        }

        public bool Remove(object key)
        {
            lock (m_valuesByKey)
            {
                // Returns false when the key was not present.
                return m_valuesByKey.Remove(key);
            }
        }
    }
}
