/*
 * Wraps a dictionary from enum entries to device parameters as a read-only IDictionary. Every read
 * is forwarded to the wrapped dictionary, and each member that would add, remove, clear or assign
 * throws NotSupportedException. The dictionary is kept by reference, so later changes made to it
 * by whoever built it stay visible here. ParameterRangeBuilder builds one per enum, storing a null
 * value for each entry that had no factory.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Parameter;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Control
{
    public sealed class EnumeratedParametersCollection<TEnum>
        : IDictionary<TEnum, DeviceParameter>
        where TEnum : struct
    {
        /// <summary>
        /// The dictionary handed to the constructor; nothing in this class changes it.
        /// </summary>
        private readonly Dictionary<TEnum, DeviceParameter> parametersByEnumEntry;

        public EnumeratedParametersCollection(Dictionary<TEnum, DeviceParameter> parametersByEnumEntry)
        {
            this.parametersByEnumEntry = parametersByEnumEntry;
        }

        public int Count
        {
            get { return parametersByEnumEntry.Count; }
        }

        /// <summary>
        /// A missing key fires a PriroraAssert before the KeyNotFoundException is rethrown, so a
        /// lookup of an unknown entry shows up while debugging and still fails for the caller. A
        /// key that is present can still return null when its entry had no factory.
        /// </summary>
        public DeviceParameter this[TEnum key]
        {
            get
            {
                try
                {
                    return parametersByEnumEntry[key];
                }
                catch (KeyNotFoundException)
                {
                    PriroraAssert.Assert(false);
                    // A bare throw keeps the original stack trace of the KeyNotFoundException.
                    throw;
                }
            }
            set { throw new System.NotSupportedException(); }
        }

        public ICollection<TEnum> Keys
        {
            get { return parametersByEnumEntry.Keys; }
        }

        public ICollection<DeviceParameter> Values
        {
            get { return parametersByEnumEntry.Values; }
        }

        public IEnumerator<KeyValuePair<TEnum, DeviceParameter>> GetEnumerator()
        {
            return parametersByEnumEntry.GetEnumerator();
        }

        /// <summary>
        /// Reported as true so that generic callers can tell before trying that the mutating
        /// members will throw.
        /// </summary>
        bool ICollection<KeyValuePair<TEnum, DeviceParameter>>.IsReadOnly
        {
            get { return true; }
        }

        bool ICollection<KeyValuePair<TEnum, DeviceParameter>>.Contains(KeyValuePair<TEnum, DeviceParameter> item)
        {
            return parametersByEnumEntry.Contains(item);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns whether an entry is actually stored for the key.
        /// </summary>
        bool IDictionary<TEnum, DeviceParameter>.ContainsKey(TEnum key)
        {
            return parametersByEnumEntry.ContainsKey(key);
        }

        bool IDictionary<TEnum, DeviceParameter>.TryGetValue(TEnum key, out DeviceParameter value)
        {
            return parametersByEnumEntry.TryGetValue(key, out value);
        }

        void ICollection<KeyValuePair<TEnum, DeviceParameter>>.Add(KeyValuePair<TEnum, DeviceParameter> item)
        {
            throw new System.NotSupportedException();
        }

        bool ICollection<KeyValuePair<TEnum, DeviceParameter>>.Remove(KeyValuePair<TEnum, DeviceParameter> item)
        {
            throw new System.NotSupportedException();
        }

        void ICollection<KeyValuePair<TEnum, DeviceParameter>>.Clear()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Copying is allowed because it only reads from the wrapped dictionary.
        /// </summary>
        void ICollection<KeyValuePair<TEnum, DeviceParameter>>.CopyTo(KeyValuePair<TEnum, DeviceParameter>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TEnum, DeviceParameter>>)parametersByEnumEntry).CopyTo(array, arrayIndex);
        }

        void IDictionary<TEnum, DeviceParameter>.Add(TEnum key, DeviceParameter value)
        {
            throw new System.NotSupportedException();
        }

        bool IDictionary<TEnum, DeviceParameter>.Remove(TEnum key)
        {
            throw new System.NotSupportedException();
        }
    }
}
