using System;
using System.Collections.Generic;

namespace DanteFacade
{
	/// <summary>
	/// GC persistent manager for ConMon clients.
	/// </summary>
	class InstanceRegistry
	{
		/// <summary>
		/// Register ConMon client.
		/// </summary>
		public bool Register(IntPtr key, ConMon.Client value)
		{
			// All access is synchronized on the dictionary itself; m_lock is never used for
			// locking.
			using (new Lock(m_instances))
			{
				// A duplicate key is refused rather than replaced, and the caller is told through
				// the return value false.
				if (m_instances.ContainsKey(key))
				{
					// Already registered.
					return false;
				}
				m_instances.Add(key, value);
				return true;
			}
		}

		/// <summary>
		/// Deregister ConMon client.
		/// </summary>
		public bool Deregister(IntPtr key)
		{
			using (new Lock(m_instances))
			{
				// Deregistering an unknown key returns false and does nothing, so deregistering
				// the same key twice does no harm.
				if (!m_instances.ContainsKey(key))
				{
					// Not registered.
					return false;
				}
				m_instances.Remove(key);
				return true;
			}
		}

		public ConMon.Client Get(IntPtr key)
		{
			using (new Lock(m_instances))
			{
				if (!m_instances.ContainsKey(key))
				{
					return null;
				}
				return m_instances[key];
			}
		}

		/// <summary>
		/// Get all ConMon clients.
		/// </summary>
		public ConMon.Client[] All
		{
			get
			{
				using (new Lock(m_instances))
				{
					var collection = m_instances.Values;
					// A copy is returned, so callers can iterate it without holding the lock while
					// other threads register or deregister clients.
					var array = new ConMon.Client[collection.Count];
					var i = 0;
					foreach (var instance in collection)
					{
						array[i] = instance;
						i++;
					}
					return array;
				}
			}
		}

		private object m_lock;

		/// <summary>
		/// Client instance collection.
		/// </summary>
		private Dictionary<IntPtr, ConMon.Client> m_instances = new Dictionary<IntPtr, ConMon.Client>();
	}
}
