using System;
using System.Collections.Generic;
using System.Linq;

namespace DanteFacade
{
    /// <summary>Process-wide map from a native handle to its managed wrapper, for native callbacks.</summary>
    internal class Registry<T> where T : class
    {
        readonly Dictionary<IntPtr, T> m_instances = new Dictionary<IntPtr, T>();

        public bool Register(IntPtr key, T value)
        {
            lock (m_instances)
            {
                if (m_instances.ContainsKey(key)) return false;
                m_instances.Add(key, value);
                return true;
            }
        }

        public bool Deregister(IntPtr key)
        {
            lock (m_instances)
            {
                return m_instances.Remove(key);
            }
        }

        public T Get(IntPtr key)
        {
            lock (m_instances)
            {
                m_instances.TryGetValue(key, out T value);
                return value;
            }
        }

        public T[] All
        {
            get
            {
                lock (m_instances)
                {
                    return m_instances.Values.ToArray();
                }
            }
        }
    }
}
