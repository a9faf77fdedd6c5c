/*
 * Shows user messages by passing them to the static StatusBar.SendMessage.
 */
namespace PRIRORA.StatusBarLib
{
	public class StatusBarMessageDisplay: AssignerLib.IUserMessageDisplay
	{
		#region Methods
		void AssignerLib.IUserMessageDisplay.DisplayUserMessage(NetworkTypes.MsgEventArgs msg)
		{
			StatusBarLib.StatusBar.SendMessage(msg);
		}
		#endregion Methods
	}
}
