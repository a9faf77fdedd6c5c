namespace DanteFacade.ConMon
{
	/// <summary>
	/// The ConMon channel types (the native conmon_channel_type values). The names are the ones
	/// <see cref="NamedChannelType"/> maps to text.
	/// </summary>
	public enum ChannelType : ushort
	{
		None = 0,
		Control = 1,
		Metering = 2,
		Status = 3,
		Broadcast = 4,
		Local = 5,
		Serial = 6,
		KeepAlive = 7,
		VendorBroadcast = 8,
		Monitoring = 9,
	}

	/// <summary>
	/// The direction of a ConMon monitoring channel (the native conmon_channel_direction values):
	/// messages a device sends out, or messages it receives.
	/// </summary>
	public enum ChannelDirection : ushort
	{
		Outbound = 0,
		Inbound = 1,
		Tx = Outbound,
		Rx = Inbound,
	}

	/// <summary>The connection state of a ConMon client (the native conmon_client_state values).</summary>
	public enum ClientState
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
	}

	/// <summary>The reset a system reset control message asks for (conmon_fenrovo_sys_reset_control mode).</summary>
	public enum SystemResetMode : ushort
	{
		Reboot = 1,
		FactoryReset = 2,
	}
}
