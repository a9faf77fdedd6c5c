/*
 * Dictionary-backed registry that maps keys to parameter control providers, with each access taken
 * under a lock on the map itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace PRIRORA.SolraLor.Parameters
{
    /// <summary>
    /// Maps a key to a parameter control provider. Thread-safe.
    /// </summary>
    public class ParameterControlRegistry<TKey>
    {
        public void Register(TKey key, IProvidesParameterControl provider)
        {
            Parameter.ms_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Registering '{0}' with provider '{1}'", key, provider);

            lock (m_map)
            {
                // Each key may be registered once; a second Register with an equal key throws
                // instead of replacing the existing provider.
                if (m_map.ContainsKey(key))
                    throw new ArgumentException(string.Format("Key '{0}' is already registered", key), "key");

                m_map.Add(key, provider);
            }
        }

        public IProvidesParameterControl GetProvider(TKey key)
        {
            lock (m_map)
            {
                // An unregistered key yields null rather than throwing, so callers must check the
                // result.
                return m_map.ContainsKey(key) ? m_map[key] : null;
            }
        }

        public IEnumerable<KeyValuePair<TKey, IProvidesParameterControl>> Records
        {
            get
            {
                lock (m_map)
                {
                    return m_map;
                }
            }
        }

        private readonly Dictionary<TKey, IProvidesParameterControl> m_map =
            new Dictionary<TKey, IProvidesParameterControl>();
    }
}
