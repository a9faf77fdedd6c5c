using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace DanteFacade.ConMon
{
	/// <summary>
	/// A network interface the ConMon Manager (CMM) knows: its name, its place in the list it was
	/// read from and its MAC address. Two interfaces are equal when name and MAC address match.
	/// </summary>
	public sealed class ManagerInterface : IEquatable<ManagerInterface>
	{
		public ManagerInterface(string name, int index, byte[] macAddress)
		{
			Name = name;
			Index = index;
			MacAddress = macAddress ?? new byte[0];
		}

		public string Name { get; }

		public int Index { get; }

		public byte[] MacAddress { get; }

		public bool Equals(ManagerInterface other)
		{
			if (ReferenceEquals(other, null)) return false;
			if (Name != other.Name || MacAddress.Length != other.MacAddress.Length) return false;
			for (int i = 0; i < MacAddress.Length; i++)
			{
				if (MacAddress[i] != other.MacAddress[i]) return false;
			}
			return true;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ManagerInterface);
		}

		public override int GetHashCode()
		{
			return Name == null ? 0 : Name.GetHashCode();
		}

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>
	/// Client of the ConMon Manager (the native cmm_client): connects to the local manager, reads
	/// its system info, options (the interfaces it can use) and state (the interfaces it uses), and
	/// asks it to use other interfaces.
	/// </summary>
	public unsafe class ManagerClient : IDisposable
	{
		/// <summary>Length of the MAC address cmm_interface_get_mac_address gives.</summary>
		const int MacAddressLength = 6;

		internal static readonly Registry<ManagerClient> Instances = new Registry<ManagerClient>();

		IntPtr m_dapiResourceId;
		readonly TraceSource m_trace;
		readonly string m_name;

		/// <summary>
		/// Makes the native manager client, registers it for the native callbacks and initialises
		/// it under the process name. Connecting is left to <see cref="ClientConnect"/>.
		/// </summary>
		public ManagerClient(DapiEnvironment dapiEnvironment, TraceSource trace, string processName)
		{
			if (dapiEnvironment == null) throw new ArgumentNullException("dapiEnvironment");
			m_trace = trace ?? Trace2.CreateDefaultTrace(Trace2.ID.ManagerClient);
			m_name = processName;

			cmm_client* client = NativeMethods.cmm_client_new_dapi((dapi*)dapiEnvironment.Id.ToPointer());
			if (client == null)
			{
				throw new InvalidOperationException("cmm_client_new_dapi failed");
			}
			m_dapiResourceId = new IntPtr(client);
			Instances.Register(m_dapiResourceId, this);

			using (var context = new msclr.interop.marshal_context())
			{
				uint result = NativeMethods.cmm_client_init(client, context.marshal_as(processName));
				if (result != (uint)Result.Success)
				{
					m_trace.TraceEvent(TraceEventType.Error, 0, "cmm_client_init failed: {0}", new string(NativeMethods.aud_error_message(result, null)));
				}
			}
		}

		cmm_client* Handle
		{
			get { return (cmm_client*)m_dapiResourceId.ToPointer(); }
		}

		public string Name
		{
			get { return m_name; }
		}

		public TraceSource Trace
		{
			get { return m_trace; }
		}

		/// <summary>Connected to the ConMon Manager.</summary>
		public bool IsConnected
		{
			get { return NativeMethods.cmm_client_get_connection_state(Handle) == cmm_connection_state_t.CMM_CONNECTION_STATE_CONNECTED; }
		}

		/// <summary>Connected, and the manager has sent its system info.</summary>
		public bool IsReady
		{
			get { return IsConnected && NativeMethods.cmm_client_get_system_info(Handle) != null; }
		}

		/// <summary>The manager has sent the interfaces it can use.</summary>
		public bool SystemOptionsValid
		{
			get { return NativeMethods.cmm_client_get_system_options(Handle) != null; }
		}

		/// <summary>The manager has sent the configuration it uses.</summary>
		public bool SystemStateValid
		{
			get { return NativeMethods.cmm_client_get_system_state(Handle) != null; }
		}

		/// <summary>The manager's version; <see cref="Version.Null"/> until its system info arrives.</summary>
		public Version ManagerVersion
		{
			get
			{
				cmm_info* info = NativeMethods.cmm_client_get_system_info(Handle);
				if (info == null)
				{
					return Version.Null;
				}
				dante_version version;
				NativeMethods.cmm_info_get_version(info, &version);
				return new Version(version);
			}
		}

		/// <summary>How many Dante networks (primary, secondary) the manager serves; 0 until its system info arrives.</summary>
		public ushort MaxDanteNetworks
		{
			get
			{
				cmm_info* info = NativeMethods.cmm_client_get_system_info(Handle);
				return info != null ? NativeMethods.cmm_info_max_dante_networks(info) : (ushort)0;
			}
		}

		/// <summary>The interfaces the manager can use; null until its options arrive.</summary>
		public List<ManagerInterface> AvailableInterfaces
		{
			get
			{
				cmm_options* options = NativeMethods.cmm_client_get_system_options(Handle);
				if (options == null)
				{
					return null;
				}
				ushort count = NativeMethods.cmm_options_num_interfaces(options);
				var interfaces = new List<ManagerInterface>(count);
				for (ushort i = 0; i < count; i++)
				{
					interfaces.Add(ToManagerInterface(NativeMethods.cmm_options_interface_at_index(options, i), i));
				}
				return interfaces;
			}
		}

		/// <summary>The interfaces the manager uses, primary first; null until its state arrives.</summary>
		public List<ManagerInterface> ConfiguredInterfaces
		{
			get
			{
				cmm_state* state = NativeMethods.cmm_client_get_system_state(Handle);
				cmm_config* config = state != null ? NativeMethods.cmm_state_get_current_config(state) : null;
				if (config == null)
				{
					return null;
				}
				ushort count = NativeMethods.cmm_config_num_interfaces(config);
				var interfaces = new List<ManagerInterface>(count);
				for (ushort i = 0; i < count; i++)
				{
					interfaces.Add(ToManagerInterface(NativeMethods.cmm_config_interface_at_index(config, i), i));
				}
				return interfaces;
			}
		}

		static ManagerInterface ToManagerInterface(cmm_interface* networkInterface, int index)
		{
			if (networkInterface == null)
			{
				return new ManagerInterface(null, index, null);
			}
			char* name = NativeMethods.cmm_interface_get_name(networkInterface);
			byte* mac = NativeMethods.cmm_interface_get_mac_address(networkInterface);
			byte[] macAddress = null;
			if (mac != null)
			{
				macAddress = new byte[MacAddressLength];
				for (int i = 0; i < MacAddressLength; i++) macAddress[i] = mac[i];
			}
			return new ManagerInterface(name != null ? new string(name) : null, index, macAddress);
		}

		/// <summary>Asks the client to connect to the manager; false if the request fails.</summary>
		public bool ClientConnect()
		{
			return Succeeded(NativeMethods.cmm_client_connect(Handle), "cmm_client_connect");
		}

		public bool ClientDisconnect()
		{
			return Succeeded(NativeMethods.cmm_client_disconnect(Handle), "cmm_client_disconnect");
		}

		/// <summary>A configuration request is waiting for the manager's answer.</summary>
		public bool HasActiveRequest()
		{
			return NativeMethods.cmm_client_has_active_request(Handle) != 0;
		}

		public bool CancelActiveRequest()
		{
			return Succeeded(NativeMethods.cmm_client_cancel_active_request(Handle), "cmm_client_cancel_active_request");
		}

		/// <summary>The manager holds a configuration it has not applied yet.</summary>
		public bool HasPendingConfigurationChange()
		{
			cmm_state* state = NativeMethods.cmm_client_get_system_state(Handle);
			return state != null && NativeMethods.cmm_state_get_pending_config(state) != null;
		}

		/// <summary>
		/// Asks the manager to use the named interfaces, primary first. Throws ArgumentException for
		/// a name the manager does not offer; false if the manager's options are not known yet or the
		/// request fails.
		/// </summary>
		public bool SetActiveInterfaces(string[] interfaceNames)
		{
			if (interfaceNames == null) throw new ArgumentNullException("interfaceNames");
			cmm_options* options = NativeMethods.cmm_client_get_system_options(Handle);
			cmm_config* config = NativeMethods.cmm_client_get_temp_config(Handle);
			if (options == null || config == null)
			{
				m_trace.TraceEvent(TraceEventType.Error, 0, "SetActiveInterfaces: the manager's options are not known yet.");
				return false;
			}
			NativeMethods.cmm_config_reset(config);
			foreach (string interfaceName in interfaceNames)
			{
				cmm_interface* networkInterface;
				fixed (char* name = interfaceName)
				{
					networkInterface = NativeMethods.cmm_options_interface_with_name(options, name);
				}
				if (networkInterface == null)
				{
					throw new ArgumentException("The ConMon Manager has no interface named " + interfaceName, "interfaceNames");
				}
				uint result = NativeMethods.cmm_config_add_interface(config, options, NativeMethods.cmm_interface_get_mac_address(networkInterface));
				if (!Succeeded(result, "cmm_config_add_interface"))
				{
					return false;
				}
			}
			return Succeeded(NativeMethods.cmm_client_set_system_config(Handle, (cmm_system_config_t*)config), "cmm_client_set_system_config");
		}

		bool Succeeded(uint result, string call)
		{
			if (result == (uint)Result.Success)
			{
				return true;
			}
			m_trace.TraceEvent(TraceEventType.Error, 0, "{0} failed: {1}", call, new string(NativeMethods.aud_error_message(result, null)));
			return false;
		}

		/// <summary>Called from the native side when the client's connection or the manager's data changed.</summary>
		internal void ProcessEventCallback(cmm_client_event_info_t* eventInfo)
		{
			m_trace.TraceEvent(TraceEventType.Verbose, 0, "RECV: ConMon Manager event, connection {0}.",
				Module1.ConnectionStateName(NativeMethods.cmm_client_get_connection_state(Handle)));
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool canDisposeManagedResources)
		{
			if (m_dapiResourceId != IntPtr.Zero)
			{
				NativeMethods.cmm_client_terminate(Handle);
				NativeMethods.cmm_client_delete(Handle);
				Instances.Deregister(m_dapiResourceId);
				m_dapiResourceId = IntPtr.Zero;
			}
		}
	}
}
