using System;

namespace DanteFacade.ConMon
{
	/// <summary>
	/// The native ConMon calls of the handler, taking and giving the client and subscription
	/// handles as IntPtr the way the C++/CLI code passed them.
	/// </summary>
	public partial class ClientSubscriptionsHandler
	{
		static unsafe ushort conmon_client_max_subscriptions(IntPtr client)
		{
			return NativeMethods.conmon_client_max_subscriptions((conmon_client*)client.ToPointer());
		}

		static unsafe IntPtr conmon_client_subscription_at_index(IntPtr client, ushort index)
		{
			return new IntPtr(NativeMethods.conmon_client_subscription_at_index((conmon_client*)client.ToPointer(), index));
		}

		static unsafe uint conmon_client_is_subscribed_global(IntPtr client, ushort channelType)
		{
			return NativeMethods.conmon_client_is_subscribed_global((conmon_client*)client.ToPointer(), channelType);
		}
	}
}
