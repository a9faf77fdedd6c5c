/*
 * Keeps a lookup from native devices handles to their managed Devices objects, with every access
 * made while holding a lock on the dictionary. Devices registers its handle when it is constructed
 * and deregisters it on Dispose. Callers can look up one instance by handle or take a snapshot
 * array of all of them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DanteFacade
{
    internal class DeviceRegistry
    {
        object m_lock = new object();
        /// <summary>
        /// Keyed by the native handle pointer, and each key holds at most one Devices because
        /// Register refuses a key that is already present.
        /// </summary>
        Dictionary <IntPtr, DanteFacade.Routing.Devices> m_instances = new Dictionary<IntPtr, DanteFacade.Routing.Devices>();

        public DeviceRegistry()
        {
          
        }

        public DanteFacade.Routing.Devices [] All
        {
            get {
                lock (m_instances)
                {
                    // The values are copied into a fresh array while the lock is held, so callers
                    // can iterate the result while other threads register or deregister; the order
                    // follows the dictionary's enumeration.
                    Dictionary<IntPtr, DanteFacade.Routing.Devices>.ValueCollection values = m_instances.Values;
                    DanteFacade.Routing.Devices[] ret = new DanteFacade.Routing.Devices[values.Count];

                    int i = 0;
                    foreach (DanteFacade.Routing.Devices val in values) ret[i++] = val;

                    return ret;
                }
            }
        }

        /// <summary>
        /// U1 marshals the bool as one byte. Registering the same handle twice returns false the
        /// second time and leaves the first object in place.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Register(IntPtr key, DanteFacade.Routing.Devices value)
        {
            lock (m_instances)
            {
                if (m_instances.ContainsKey(key))
                {
                    // Key already exists, don't update it
                    return false;
                }

                // key/value is tracked
                m_instances.Add(key, value);
                return true;
            }

        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Deregister(IntPtr key)
        {
            lock (m_instances)
            {
                // An unknown handle is reported with false rather than an exception, so a second
                // Deregister of the same key is harmless.
                if (!m_instances.ContainsKey(key))
                {
                    // Key isn't tracked, ignore
                    return false;
                }

                // Remove tracking
                m_instances.Remove(key);
                return true;
            }
        }

        public DanteFacade.Routing.Devices Get(IntPtr key)
        {
            lock (m_instances)
            {
                // An unknown or deregistered handle gives null instead of an exception.
                if (!m_instances.ContainsKey(key))
                {
                    // Key is not tracked
                    return null;
                }

                return m_instances[key];
            }
        }
    }
}
