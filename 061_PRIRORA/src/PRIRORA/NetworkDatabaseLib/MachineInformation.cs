/*
 * Holds what is known about one networked host, plus a dictionary of its components keyed by
 * component type that only FindOrCreateComponentInformation adds to. Lookups hold the lock only
 * for the dictionary access and then call the ComponentInformation outside it. The enumerating
 * methods iterate a snapshot list, so other threads may add components meanwhile. Service queries
 * skip components that are not online.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace PRIRORA.NetworkDatabaseLib
{
	#region MachineInformation class
	/// <summary>
	/// Record of one computer on the control network, holding its software components keyed by
	/// component type. Every read and write of the component dictionary takes its lock; the
	/// enumerating methods work on a copy taken under it.
	/// </summary>
	public class MachineInformation
	{
		/// <summary>
		/// Leaves UserName null, whereas the parameterless constructor sets it to "??" but leaves
		/// IpAddress null.
		/// </summary>
		public MachineInformation(string ipAddress)
		{
			m_ipAddress = ipAddress;
		}
		public MachineInformation()
		{
			UserName = "??";
		}

		public string IpAddress { get { return m_ipAddress; }}

		public string MachineName 
		{ 
			get 
			{ 
				return m_machineName; 
			} 
			set 
			{ 
				m_machineName = value; 
			} 
		}

		public string UserName 
		{ 
			get 
			{ 
				return m_userName; 
			} 
			set 
			{ 
				m_userName = value; 
			} 
		}
		public string NetworkGroup
		{
			get { return m_networkGroup; }
			set { m_networkGroup = value; }
		}

		public int NetworkIndex
		{
			get { return m_networkIndex; }
			set { m_networkIndex = value; }
		}

		public bool PartOfMainControlSurface
		{
			get { return m_partOfMainControlSurface; }
			set { m_partOfMainControlSurface = value; }
		}

		public MachineRank MachineRank
		{
			get { return m_machineRank; }
			set { m_machineRank = value; }
		}

		/// <summary>
		/// The lookup and the Add run under one lock, so concurrent callers asking for the same
		/// type get the same instance and Add never meets a duplicate key.
		/// </summary>
		public ComponentInformation FindOrCreateComponentInformation(string componentType)
		{
			lock (m_componentList)
			{
				ComponentInformation ci;

				m_componentList.TryGetValue(componentType, out ci);

				if (ci == null)
				{
					ci = new ComponentInformation(componentType, this);
					m_componentList.Add(componentType, ci);
				}

				return ci;
			}
		}

		public IEnumerable<ComponentInformation> GetComponents()
		{
			lock (m_componentList)
			{
				// take a copy of the components list before returning it to prevent collection modified exceptions
				return m_componentList.Values.ToList(); 
			}
		}

		public bool HasComponent(string componentType)
		{
			lock (m_componentList)
			{
				return m_componentList.ContainsKey(componentType);
			}
		}

		/// <summary>
		/// With no components this returns false, and so does AnyOfflineComponents.
		/// </summary>
		public bool AnyOnlineComponents()
		{
			foreach (KeyValuePair<string, ComponentInformation> kvp in ComponentSnapshot())
			{
				if (kvp.Value.Online) return true;
			}
			return false;
		}


		public bool AnyOfflineComponents()
		{
			foreach (KeyValuePair<string, ComponentInformation> kvp in ComponentSnapshot())
			{
				if (!kvp.Value.Online) return true;
			}
			return false;
		}

		/// <summary>
		/// Returns null rather than an empty list when no online component offers the type, so
		/// callers must check for null. Each hit is cloned before it is added.
		/// </summary>
		public IEnumerable<ServiceInformation> GetAllServicesOfType(string serviceType)
		{
			List<ServiceInformation> rv = null;

			foreach (KeyValuePair<string, ComponentInformation> kvp in ComponentSnapshot())
			{
				ComponentInformation comp = kvp.Value;
				if (comp.Online)
				{
					ServiceInformation serv = kvp.Value.GetServiceInformationForServiceType(serviceType);
					if (serv != null)
					{
						if (rv == null) rv = new List<ServiceInformation>();
						rv.Add((ServiceInformation)serv.Clone());
					}
				}
			}

			return rv;
		}

		/// <summary>
		/// Unknown or offline components yield null. Unlike GetAllServicesOfType, this returns the
		/// component's own instance without cloning it.
		/// </summary>
		public ServiceInformation GetServiceOfTypeForComponent(string serviceType, string componentType)
		{
			ComponentInformation comp;
			bool found;
			lock (m_componentList) found = m_componentList.TryGetValue(componentType, out comp);

			if (found
				&& comp.Online)
			{
				return comp.GetServiceInformationForServiceType(serviceType);
			}

			return null;
		}

		/// <summary>
		/// An unknown component type is ignored; no entry is created for it.
		/// </summary>
		public void MarkComponentAsOffline(string componentType, string reason)
		{
			ComponentInformation comp;

			bool found;
			lock (m_componentList) found = m_componentList.TryGetValue(componentType, out comp);

			if (found)
			{
				comp.SetOffline(reason);
			}
		}

		public void Show(string preamble, bool showOffline, bool showOnline, bool longform, bool justBasicInfo)
		{
			Console.WriteLine(String.Format("{0}User \"{1}\" on machine \"{2}\"", preamble, UserName, MachineName));
			Console.WriteLine(String.Format("{0}  IP Address: {1} NetworkGroup: \"{2}\" NetworkIndex: ", preamble, IpAddress, NetworkGroup) +
			                  String.Format("{0} MachineRank: {1} PartOfMainCtrlSurface: {2}", NetworkIndex, MachineRank, PartOfMainControlSurface));
			Console.WriteLine(String.Format("{0}  Components:", preamble));

			foreach (KeyValuePair<string, ComponentInformation> kvp in ComponentSnapshot())
			{
				// & binds tighter than ||, so this reads as (online and showOnline) or (offline
				// and showOffline). With both flags false, only the header lines are printed.
				if (kvp.Value.Online & showOnline || !kvp.Value.Online & showOffline)
				{
					kvp.Value.Show(preamble + "    ", longform, justBasicInfo);
				}
			}
		}

		/// <summary>
		/// Returns false when the component is unknown, otherwise whatever the component's
		/// KnowsAboutUs reports.
		/// </summary>
		public bool? DoTheyKnowAboutUs(string componentType)
		{
			ComponentInformation comp;
			bool found;
			lock (m_componentList) found = m_componentList.TryGetValue(componentType, out comp);

			if (found)
			{
				return comp.KnowsAboutUs;
			}

			return false;
		}

		#region Private members

		readonly string m_ipAddress;
		string m_machineName;
		string m_userName;
		string m_networkGroup;
		int m_networkIndex;
		bool m_partOfMainControlSurface;

		MachineRank m_machineRank;

		/// <summary>
		/// Also serves as the lock object for every access to the component entries.
		/// </summary>
		readonly Dictionary<string, ComponentInformation> m_componentList = new Dictionary<string, ComponentInformation>();

		/// <summary>
		/// Copies the key/value pairs under the lock. The ComponentInformation objects are shared
		/// with the dictionary, so their Online state can still change while a caller iterates the
		/// copy.
		/// </summary>
		private List<KeyValuePair<string, ComponentInformation>> ComponentSnapshot()
		{
			lock (m_componentList)
			{
				return m_componentList.ToList();
			}
		}

		#endregion
	}
	#endregion

}
