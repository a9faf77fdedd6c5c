using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using DanteFacade.Routing;
using static NativeMethods;

namespace DanteFacade.ConMon
{
	/// <summary>
	/// Told about the control, monitoring and keepalive messages whose vendor id is Fenrovo (the
	/// device status the Dante firmware itself reports): each message is read by its type into a
	/// status and handed to the matching Process method.
	/// </summary>
	public abstract unsafe class FenrovoVendorMessagesHandler
	{
		/// <summary>Takes one Fenrovo message; the head and body are valid only during the call.</summary>
		internal protected void ProcessMessage(ChannelType channelType, ChannelDirection channelDirection, conmon_message_head* head, conmon_message_body_t* body)
		{
			dante_instance_id* source = conmon_message_head_get_source(head);
			if (source == null) return;
			DeviceId deviceId = new InstanceId(source).DanteDeviceId;

			switch (conmon_fenrovo_message_get_type(body))
			{
				case CONMON_FENROVO_MESSAGE_TYPE_INTERFACE_STATUS:
					var interfaces = new NetworkInterfaceStatus[conmon_fenrovo_interface_status_num_interfaces(body)];
					for (ushort i = 0; i < interfaces.Length; i++)
						interfaces[i] = new NetworkInterfaceStatus(conmon_fenrovo_interface_status_interface_at_index(body, i), body);
					ProcessDeviceInterfacesUpdate(deviceId, interfaces);
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_SWITCH_VLAN_STATUS:
					var configs = new SwitchVlanConfig[conmon_fenrovo_switch_vlan_status_num_configs(body)];
					for (ushort i = 0; i < configs.Length; i++)
						configs[i] = new SwitchVlanConfig(conmon_fenrovo_switch_vlan_status_config_at_index(body, i), body);
					ProcessDeviceSwitchVlanStatusUpdate(deviceId, configs,
						(SwitchVlanId)conmon_fenrovo_switch_vlan_status_get_current_config_id(body),
						(SwitchVlanId)conmon_fenrovo_switch_vlan_status_get_reboot_config_id(body));
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_AUDIO_INTERFACE_STATUS:
					ProcessAudioInterfaceStatus(deviceId, new AudioInterfaceStatus(body));
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_CLOCKING_STATUS:
					ProcessClockingStatus(deviceId, new ClockingStatus(body));
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_IFSTATS_STATUS:
					ProcessInterfaceStatsStatus(deviceId, new IfStatsStatus(body));
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_MASTER_STATUS:
					ProcessMasterStatus(deviceId, new MasterStatus(body));
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_RX_CHANNEL_RX_ERROR:
					ProcessRxChannelRxError(deviceId, new RxChannelRxErrorMessage(Module1.CopyIdBytes(body)));
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_RX_FLOW_ERROR_CHANGE:
					ProcessRxFlowErrorChange(deviceId);
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_TOPOLOGY_CHANGE:
					ProcessTopologyChange(deviceId);
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_UNICAST_CLOCKING_STATUS:
					ProcessUnicastClockingStatus(deviceId, new UnicastClockingStatus(body));
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_TXCHANNELS_CHANGE:
					ProcessRoutingDeviceComponentChange(deviceId, DeviceComponentId.TxChannels, Module1.CopyIdBytes(body));
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_RXCHANNELS_CHANGE:
					ProcessRoutingDeviceComponentChange(deviceId, DeviceComponentId.RxChannels, Module1.CopyIdBytes(body));
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_TXLABELS_CHANGE:
					ProcessRoutingDeviceComponentChange(deviceId, DeviceComponentId.TxLabels, Module1.CopyIdBytes(body));
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_TXFLOWS_CHANGE:
					ProcessRoutingDeviceComponentChange(deviceId, DeviceComponentId.TxFlows, Module1.CopyIdBytes(body));
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_RXFLOWS_CHANGE:
					ProcessRoutingDeviceComponentChange(deviceId, DeviceComponentId.RxFlows, Module1.CopyIdBytes(body));
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_ROUTING_READY_STATUS:
					ProcessDeviceRoutingReadyUpdate(deviceId, new RoutingReadyStatus(body));
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_MANF_VERSIONS_STATUS:
					ProcessDeviceManufacturerVersionsUpdate(deviceId, new DeviceManufacturerVersionsStatus(body));
					break;
				case CONMON_FENROVO_MESSAGE_TYPE_SRATE_STATUS:
					ProcessDeviceSampleRateUpdate(deviceId, new DeviceSampleRateStatus(body));
					break;
			}
		}

		protected abstract void ProcessDeviceInterfacesUpdate(DeviceId deviceId, NetworkInterfaceStatus[] networkInterfaces);
		protected abstract void ProcessDeviceSwitchVlanStatusUpdate(DeviceId deviceId, SwitchVlanConfig[] configs, SwitchVlanId current, SwitchVlanId onReboot);
		protected abstract void ProcessAudioInterfaceStatus(DeviceId deviceId, AudioInterfaceStatus audioInterfaceStatus);
		protected abstract void ProcessClockingStatus(DeviceId deviceId, ClockingStatus clockingStatus);
		protected abstract void ProcessInterfaceStatsStatus(DeviceId deviceId, IfStatsStatus ifStatsStatus);
		protected abstract void ProcessMasterStatus(DeviceId deviceId, MasterStatus masterStatus);
		protected abstract void ProcessRxChannelRxError(DeviceId deviceId, RxChannelRxErrorMessage rxChannelRxErrorMessage);
		protected abstract void ProcessRxFlowErrorChange(DeviceId deviceId);
		protected abstract void ProcessTopologyChange(DeviceId deviceId);
		protected abstract void ProcessUnicastClockingStatus(DeviceId deviceId, UnicastClockingStatus unicastClockingStatus);
		protected abstract void ProcessRoutingDeviceComponentChange(DeviceId deviceId, DeviceComponentId routingDeviceComponentId, byte[] indices);
		protected abstract void ProcessDeviceRoutingReadyUpdate(DeviceId deviceId, RoutingReadyStatus routingReadyStatus);
		protected abstract void ProcessDeviceManufacturerVersionsUpdate(DeviceId deviceId, DeviceManufacturerVersionsStatus deviceManufacturerVersionsStatus);
		protected abstract void ProcessDeviceSampleRateUpdate(DeviceId deviceId, DeviceSampleRateStatus deviceSampleRateStatus);
	}

	/// <summary>Base of the Fenrovo statuses: equal when their descriptions are.</summary>
	public abstract class FenrovoStatus : IEquatable<FenrovoStatus>
	{
		public abstract string Description();

		public bool Equals(FenrovoStatus other)
		{
			return other != null && other.GetType() == GetType() && other.Description() == Description();
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as FenrovoStatus);
		}

		public override int GetHashCode()
		{
			return Description().GetHashCode();
		}

		public override string ToString()
		{
			return Description();
		}

		internal static unsafe string Text(sbyte* chars)
		{
			return chars == null ? null : new string(chars);
		}
	}

	/// <summary>The clock of a device (conmon_fenrovo clocking status).</summary>
	public unsafe class ClockingStatus : FenrovoStatus
	{
		internal ClockingStatus(conmon_message_body_t* body)
		{
			ClockSource = conmon_fenrovo_clocking_status_get_clock_source(body);
			ClockState = conmon_fenrovo_clocking_status_get_clock_state(body);
			ServoState = conmon_fenrovo_clocking_status_get_servo_state(body);
			PreferredMaster = conmon_fenrovo_clocking_status_is_clock_preferred(body);
			SubdomainName = Text(conmon_fenrovo_clocking_status_get_subdomain_name(body));
		}

		/// <summary>1 when the device is preferred master, else 0.</summary>
		public uint PreferredMaster { get; }

		/// <summary>0 for the internal clock, else the external source.</summary>
		public ushort ClockSource { get; }

		public ushort ClockState { get; }

		public ushort ServoState { get; }

		public string SubdomainName { get; }

		public override string Description()
		{
			return "source " + Text(conmon_fenrovo_clock_source_string(ClockSource)) + ", state " + Text(conmon_fenrovo_clock_state_string(ClockState))
				+ ", servo " + Text(conmon_fenrovo_servo_state_string(ServoState)) + ", preferred master " + PreferredMaster + ", subdomain " + SubdomainName;
		}
	}

	/// <summary>The unicast clocking ports of a device.</summary>
	public unsafe class UnicastClockingStatus : FenrovoStatus
	{
		internal UnicastClockingStatus(conmon_message_body_t* body)
		{
			PortStates = new ushort[conmon_fenrovo_unicast_clocking_status_num_ports(body)];
			PortDevices = new ushort[PortStates.Length];
			for (ushort i = 0; i < PortStates.Length; i++)
			{
				conmon_fenrovo_unicast_port_status* port = conmon_fenrovo_unicast_clocking_status_port_at_index(body, i);
				PortStates[i] = conmon_fenrovo_unicast_port_status_get_port_state(port, body);
				PortDevices[i] = conmon_fenrovo_unicast_port_status_num_devices(port, body);
			}
		}

		public ushort[] PortStates { get; }

		public ushort[] PortDevices { get; }

		public override string Description()
		{
			return string.Join(", ", PortStates.Select((state, i) => "port " + i + ": " + Text(conmon_fenrovo_port_state_string(state)) + ", " + PortDevices[i] + " device(s)"));
		}
	}

	/// <summary>Who made a device and its versions.</summary>
	public unsafe class DeviceManufacturerVersionsStatus : FenrovoStatus
	{
		internal DeviceManufacturerVersionsStatus(conmon_message_body_t* body)
		{
			ManufacturerName = Text(conmon_fenrovo_manf_versions_status_get_manufacturer_name(body));
			conmon_vendor_id_t* manufacturer = conmon_fenrovo_manf_versions_status_get_manufacturer(body);
			ManufacturerId = manufacturer == null ? null : new VendorId((byte*)manufacturer);
			ModelName = Text(conmon_fenrovo_manf_versions_status_get_model_name(body));
			ModelVersionString = Text(conmon_fenrovo_manf_versions_status_get_model_version_string(body));
			dante_device_id* serial = conmon_fenrovo_manf_versions_status_get_serial_id(body);
			SerialId = serial == null ? null : new DeviceId(serial);
			Capabilities = conmon_fenrovo_manf_versions_status_get_capabilities(body);
			dante_version version;
			dante_version_build build;
			conmon_fenrovo_manf_versions_status_get_software_version_build(body, &version, &build);
			SoftwareVersion = new Version(version);
			SoftwareVersionBuild = build.build;
			conmon_fenrovo_manf_versions_status_get_firmware_version_build(body, &version, &build);
			FirmwareVersion = new Version(version);
			FirmwareVersionBuild = build.build;
		}

		public string ManufacturerName { get; }

		public VendorId ManufacturerId { get; }

		public string ModelName { get; }

		public string ModelVersionString { get; }

		public DeviceId SerialId { get; }

		public uint Capabilities { get; }

		public Version SoftwareVersion { get; }

		public uint SoftwareVersionBuild { get; }

		public Version FirmwareVersion { get; }

		public uint FirmwareVersionBuild { get; }

		public override string Description()
		{
			return ManufacturerName + " " + ModelName + " " + ModelVersionString + ", s/w " + SoftwareVersion + " " + SoftwareVersionBuild + ", f/w " + FirmwareVersion + " " + FirmwareVersionBuild;
		}
	}

	/// <summary>How a device's sample rate may be set.</summary>
	public enum DeviceSampleRateMode : ushort
	{
		Fixed = 0,
		Variable = 1,
	}

	/// <summary>The sample rate of a device and the rates it takes.</summary>
	public unsafe class DeviceSampleRateStatus : FenrovoStatus
	{
		internal DeviceSampleRateStatus(conmon_message_body_t* body)
		{
			CurrentRate = conmon_fenrovo_srate_get_current(body);
			NewRate = conmon_fenrovo_srate_get_new(body);
			Mode = (DeviceSampleRateMode)conmon_fenrovo_srate_get_mode(body);
			AvailableRates = new uint[conmon_fenrovo_srate_get_available_count(body)];
			for (uint i = 0; i < AvailableRates.Length; i++) AvailableRates[i] = conmon_fenrovo_srate_get_available(body, i);
		}

		public uint CurrentRate { get; }

		/// <summary>The rate the device takes on its next start.</summary>
		public uint NewRate { get; }

		public DeviceSampleRateMode Mode { get; }

		public uint[] AvailableRates { get; }

		public override string Description()
		{
			return CurrentRate + " Hz (" + Mode + ", takes " + string.Join("/", AvailableRates) + ")";
		}
	}

	/// <summary>Whether a device's routing is ready.</summary>
	public unsafe class RoutingReadyStatus : FenrovoStatus
	{
		internal RoutingReadyStatus(conmon_message_body_t* body)
		{
			IsReady = conmon_fenrovo_routing_ready_status_is_ready(body) != 0;
			TxChannels = conmon_fenrovo_routing_ready_status_num_txchannels(body);
			RxChannels = conmon_fenrovo_routing_ready_status_num_rxchannels(body);
		}

		public bool IsReady { get; }

		public ushort TxChannels { get; }

		public ushort RxChannels { get; }

		public override string Description()
		{
			return (IsReady ? "ready" : "not ready") + ", " + TxChannels + " tx, " + RxChannels + " rx";
		}
	}

	/// <summary>One network interface of a device.</summary>
	public unsafe class NetworkInterfaceStatus : FenrovoStatus
	{
		internal NetworkInterfaceStatus(conmon_fenrovo_interface* nic, conmon_message_body_t* body)
		{
			IpAddress = new IPAddress(conmon_fenrovo_interface_get_ip_address(nic, body));
			NetMask = new IPAddress(conmon_fenrovo_interface_get_netmask(nic, body));
			Gateway = new IPAddress(conmon_fenrovo_interface_get_gateway(nic, body));
			LinkSpeedMbps = conmon_fenrovo_interface_get_link_speed(nic, body);
			ushort flags = conmon_fenrovo_interface_get_flags(nic, body);
			IsUp = (flags & CONMON_FENROVO_INTERFACE_FLAG_UP) != 0;
			IsStatic = (flags & CONMON_FENROVO_INTERFACE_FLAG_STATIC) != 0;
			// Six bytes, or none when the device reports no MAC address for the interface.
			byte* mac = conmon_fenrovo_interface_get_mac_address(nic, body);
			var macAddress = new byte[mac == null ? 0 : 6];
			for (int i = 0; i < macAddress.Length; i++) macAddress[i] = mac[i];
			MacAddress = macAddress.Length == 0 ? PhysicalAddress.None : new PhysicalAddress(macAddress);
		}

		public IPAddress IpAddress { get; }

		public IPAddress NetMask { get; }

		public IPAddress Gateway { get; }

		public uint LinkSpeedMbps { get; }

		public bool IsUp { get; }

		public bool IsStatic { get; }

		public PhysicalAddress MacAddress { get; }

		public override string Description()
		{
			return IpAddress + "/" + NetMask + " via " + Gateway + ", " + LinkSpeedMbps + " Mbps" + (IsUp ? ", up" : ", down") + (IsStatic ? ", static" : "");
		}
	}

	/// <summary>The clock master ports of a device.</summary>
	public unsafe class MasterStatus : FenrovoStatus
	{
		internal MasterStatus(conmon_message_body_t* body)
		{
			SubdomainName = Text(conmon_fenrovo_master_status_get_clock_subdomain_name(body));
			PortStates = new ushort[conmon_fenrovo_master_status_num_ports(body)];
			for (uint i = 0; i < PortStates.Length; i++) PortStates[i] = conmon_fenrovo_master_status_port_state_at_index(body, i);
		}

		public string SubdomainName { get; }

		public ushort[] PortStates { get; }

		public override string Description()
		{
			return SubdomainName + ": " + string.Join(", ", PortStates.Select(state => Text(conmon_fenrovo_port_state_string(state))));
		}
	}

	/// <summary>The traffic counts of a device's interfaces.</summary>
	public unsafe class IfStatsStatus : FenrovoStatus
	{
		readonly string m_description;

		internal IfStatsStatus(conmon_message_body_t* body)
		{
			var ports = new System.Collections.Generic.List<string>();
			ushort interfaces = conmon_fenrovo_ifstats_status_num_interfaces(body);
			for (ushort i = 0; i < interfaces; i++)
			{
				ushort numPorts = conmon_fenrovo_ifstats_status_num_interface_ports(body, i);
				for (ushort p = 0; p < numPorts; p++)
				{
					conmon_fenrovo_ifstats* stats = conmon_fenrovo_ifstats_status_interface_port_at_index(body, i, p);
					ports.Add(i + "." + p + ": " + conmon_fenrovo_ifstats_get_link_speed(stats, body) + " Mbps, rx errors " + conmon_fenrovo_ifstats_get_rx_errors(stats, body)
						+ ", tx errors " + conmon_fenrovo_ifstats_get_tx_errors(stats, body));
				}
			}
			m_description = string.Join("; ", ports);
		}

		public override string Description()
		{
			return m_description;
		}
	}

	/// <summary>How a device's audio interface is framed.</summary>
	public unsafe class AudioInterfaceStatus : FenrovoStatus
	{
		internal AudioInterfaceStatus(conmon_message_body_t* body)
		{
			Framing = conmon_fenrovo_audio_interface_get_framing(body);
			Alignment = conmon_fenrovo_audio_interface_get_alignment(body);
			ChannelsPerTdm = conmon_fenrovo_audio_interface_get_chans_per_tdm(body);
			ChannelMapping = conmon_fenrovo_audio_interface_get_channel_mapping(body);
		}

		public byte Framing { get; }

		public byte Alignment { get; }

		public byte ChannelsPerTdm { get; }

		public byte ChannelMapping { get; }

		public override string Description()
		{
			return "framing " + Framing + ", alignment " + Alignment + ", " + ChannelsPerTdm + " channels per TDM, mapping " + ChannelMapping;
		}
	}

	/// <summary>The receive channels that report receive errors.</summary>
	public class RxChannelRxErrorMessage : FenrovoStatus
	{
		internal RxChannelRxErrorMessage(byte[] channelIds)
		{
			ChannelIds = channelIds;
		}

		public byte[] ChannelIds { get; }

		public override string Description()
		{
			return "rx errors on channels " + string.Join(", ", ChannelIds);
		}
	}

	/// <summary>The id of a switch/VLAN configuration, as the device numbers its configurations.</summary>
	public enum SwitchVlanId : ushort
	{
	}

	/// <summary>One switch/VLAN configuration a device offers.</summary>
	public unsafe class SwitchVlanConfig : FenrovoStatus
	{
		internal SwitchVlanConfig(conmon_fenrovo_switch_vlan_config* config, conmon_message_body_t* body)
		{
			Id = (SwitchVlanId)conmon_fenrovo_switch_vlan_config_get_id(config, body);
			Name = Text(conmon_fenrovo_switch_vlan_config_get_name(config, body));
			VlanPortMasks = new uint[conmon_fenrovo_switch_vlan_status_max_vlans(body)];
			for (ushort i = 0; i < VlanPortMasks.Length; i++) VlanPortMasks[i] = conmon_fenrovo_switch_vlan_config_get_vlan_port_mask(config, i, body);
		}

		/// <summary>The switch ports of each VLAN of the configuration, one bit per port.</summary>
		public uint[] VlanPortMasks { get; }

		public SwitchVlanId Id { get; }

		public string Name { get; }

		public override string Description()
		{
			return Id + " " + Name;
		}
	}

	/// <summary>Builds a Fenrovo control or query message into a body and copies it out as a <see cref="TxMessage"/>.</summary>
	static unsafe class FenrovoMessage
	{
		internal delegate ushort BodyWriter(conmon_message_body_t* body);

		internal static TxMessage Build(string deviceName, string description, BodyWriter write)
		{
			byte* buffer = stackalloc byte[(int)MessagePayload.MaxStaticSizeBytes];
			ushort size = write((conmon_message_body_t*)buffer);
			var data = new byte[size];
			for (int i = 0; i < size; i++) data[i] = buffer[i];
			return new TxMessage(deviceName, new VendorId((byte*)CONMON_VENDOR_ID_FENROVO), new MessagePayload(data), description);
		}

		internal static TxMessage Query(string deviceName, ushort messageType, string description)
		{
			return Build(deviceName, description, body =>
			{
				conmon_fenrovo_init_query_message(body, messageType, MessagePayload.MaxStaticSizeBytes);
				return conmon_fenrovo_query_message_get_size(body);
			});
		}
	}

	public class ClockingStatusControlMessageFactory
	{
		public TxMessage BuildQueryMessage(string deviceName)
		{
			return FenrovoMessage.Query(deviceName, CONMON_FENROVO_MESSAGE_TYPE_CLOCKING_STATUS, "clocking status query");
		}

		public unsafe TxMessage BuildPreferredMasterControlMessage(string deviceName, bool preferredMaster)
		{
			return FenrovoMessage.Build(deviceName, "clocking control: preferred master " + preferredMaster, body =>
			{
				conmon_fenrovo_init_clocking_control(body, MessagePayload.MaxStaticSizeBytes);
				conmon_fenrovo_clocking_control_set_preferred(body, (byte)(preferredMaster ? 1 : 0));
				return conmon_fenrovo_clocking_control_get_size(body);
			});
		}

		public unsafe TxMessage BuildSyncExternalControlMessage(string deviceName, bool syncExternal)
		{
			return FenrovoMessage.Build(deviceName, "clocking control: sync external " + syncExternal, body =>
			{
				conmon_fenrovo_init_clocking_control(body, MessagePayload.MaxStaticSizeBytes);
				conmon_fenrovo_clocking_control_set_source(body, (ushort)(syncExternal ? 1 : 0));
				return conmon_fenrovo_clocking_control_get_size(body);
			});
		}
	}

	public class ManufacturerVersionsQueryMessageFactory
	{
		public TxMessage BuildMessage(string deviceName)
		{
			return FenrovoMessage.Query(deviceName, CONMON_FENROVO_MESSAGE_TYPE_MANF_VERSIONS_STATUS, "manufacturer versions query");
		}
	}

	public class RoutingReadyQueryMessageFactory
	{
		public TxMessage BuildMessage(string deviceName)
		{
			return FenrovoMessage.Query(deviceName, CONMON_FENROVO_MESSAGE_TYPE_ROUTING_READY_STATUS, "routing ready query");
		}
	}

	public class SampleRateControlMessageFactory
	{
		public TxMessage BuildQueryMessage(string deviceName)
		{
			return FenrovoMessage.Query(deviceName, CONMON_FENROVO_MESSAGE_TYPE_SRATE_STATUS, "sample rate query");
		}

		public unsafe TxMessage BuildControlMessage(string deviceName, uint sampleRate)
		{
			return FenrovoMessage.Build(deviceName, "sample rate control: " + sampleRate, body =>
			{
				conmon_fenrovo_init_srate_control(body, MessagePayload.MaxStaticSizeBytes);
				conmon_fenrovo_srate_control_set_rate(body, sampleRate);
				return conmon_fenrovo_srate_control_get_size(body);
			});
		}
	}

	public class SwitchVlanControlMessageFactory
	{
		public TxMessage BuildQueryMessage(string deviceName)
		{
			return FenrovoMessage.Query(deviceName, CONMON_FENROVO_MESSAGE_TYPE_SWITCH_VLAN_STATUS, "switch/VLAN query");
		}

		public unsafe TxMessage BuildControlMessage(string deviceName, SwitchVlanId switchVlanId)
		{
			return FenrovoMessage.Build(deviceName, "switch/VLAN control: " + switchVlanId, body =>
			{
				conmon_fenrovo_init_switch_vlan_control(body, MessagePayload.MaxStaticSizeBytes);
				conmon_fenrovo_switch_vlan_control_set_config_id(body, (ushort)switchVlanId);
				return conmon_fenrovo_switch_vlan_control_get_size(body);
			});
		}
	}

	public class SystemResetControlMessageFactory
	{
		public unsafe TxMessage BuildControlMessage(string deviceName, SystemResetMode mode)
		{
			return FenrovoMessage.Build(deviceName, "system reset: " + mode, body =>
			{
				conmon_fenrovo_init_sys_reset_control(body, MessagePayload.MaxStaticSizeBytes);
				conmon_fenrovo_sys_reset_control_set_mode(body, (ushort)mode);
				return conmon_fenrovo_sys_reset_control_get_size(body);
			});
		}
	}
}
