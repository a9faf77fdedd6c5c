/*
 * Serves as the non-generic base for lookups. It keeps a static registry of types that the data
 * contract serializer reads through the KnownType("GetKnownTypes") attribute. Derived classes add
 * their types by calling AddKnownTypes, as IndexedSnapshotLookup does in its static constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib.Collections;


namespace PRIRORA.IODevice.Snapshotting
{
    [DataContract]
    [KnownType("GetKnownTypes")]
    public abstract class Lookup : IDisposable
    {
        private static readonly HashSet<Type> ms_knownTypes = new HashSet<Type>();

        protected Lookup()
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
            // Hands back the shared set itself rather than a copy.
            lock (ms_knownTypes)
                return ms_knownTypes;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Does nothing here; derived lookups override it to release their contents.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
