/*
 * Extension methods that turn server status and command values into display text and decide which
 * statuses count as connected.
 */
namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Description strings and status helpers
	/// </summary>

	public static class ServerConnectionDataEx
	{
		/// <summary>
		/// Disconnected is shown as Discovered, and any status without its own case falls back to
		/// the enum name.
		/// </summary>
		public static string ServerStatusDescription( this ServerConnectionStatus status )
		{
			switch (status)
			{
			case ServerConnectionStatus.DoesNotRecogniseUs:
				return "Waiting for discovery...";
			case ServerConnectionStatus.ConnectedRequiresPassword:
				return "Password required";
			case ServerConnectionStatus.InvalidOrError:
				return "Connection Error";
			case ServerConnectionStatus.ConnectedNegotiating:
				return "Waiting for server response";
			case ServerConnectionStatus.ConnectedSuccessfully:
				return "Connected OK";
			case ServerConnectionStatus.RejectedConnection:
				return "Rejected by server";
			case ServerConnectionStatus.Disconnected:
				return "Discovered";
			case ServerConnectionStatus.Full:
				return "Full";
			case ServerConnectionStatus.IncompatibleVersions:
				return "Incompatible Versions";
			default:
				return status.ToString( );
			}
		}

		/// <summary>
		/// No custom text is used here; the command's enum name is returned as is.
		/// </summary>
		public static string ServerCommandDescription( this ServerConnectionCommand cmd )
		{
			return cmd.ToString( );
		}

		/// <summary>
		/// The password-required and negotiating states count as connected alongside full success.
		/// Rejection, error, full, disconnected and every other state do not.
		/// </summary>
		public static bool IsConnected( this ServerConnectionStatus status )
		{
			switch (status)
			{
			case ServerConnectionStatus.ConnectedRequiresPassword:
			case ServerConnectionStatus.ConnectedNegotiating:
			case ServerConnectionStatus.ConnectedSuccessfully:
				return true;
			default:
				return false;
			}
		}
	}
}
