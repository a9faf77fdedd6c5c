namespace DanteFacade.ConMon
{
	/// <summary>
	/// Control request message factories for creation of specific request messages.
	/// </summary>
	public class InterfaceControlMessageFactory
	{
		public unsafe TxMessage BuildMessage(string deviceName)
		{
			return FenrovoMessage.Build(deviceName, "interface query", body =>
			{
				NativeMethods.conmon_fenrovo_init_interface_control(body, MessagePayload.MaxStaticSizeBytes);
				return NativeMethods.conmon_fenrovo_interface_control_get_size(body);
			});
		}
	}
}
