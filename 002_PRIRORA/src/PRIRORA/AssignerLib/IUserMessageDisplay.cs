/*
 * One-method interface for showing a MsgEventArgs message to the user.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib {
	public interface IUserMessageDisplay {
		void DisplayUserMessage(MsgEventArgs m);
	}
}
