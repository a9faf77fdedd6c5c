namespace DanteFacade.ConMon
{
	/// <summary>
	/// Control request message factories for creation of specific request messages.
	/// </summary>
	public class IdentifyQueryMessageFactory
	{
		public TxMessage BuildMessage(string deviceName)
		{
			return FenrovoMessage.Query(deviceName, NativeMethods.CONMON_FENROVO_MESSAGE_TYPE_IDENTIFY, "identify");
		}
	}
}
