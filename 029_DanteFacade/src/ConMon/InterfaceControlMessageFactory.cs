namespace DanteFacade.ConMon
{
	/// <summary>
	/// Control request message factories for creation of specific request messages.
	/// </summary>
	public class InterfaceControlMessageFactory
	{
	}
}
