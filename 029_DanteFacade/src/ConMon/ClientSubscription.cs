using System;

namespace DanteFacade.ConMon
{
	/// <summary>
	/// A subscription of a ConMon client to a channel of a device, read from the native
	/// subscription each time a property is asked for.
	/// </summary>
	public unsafe class ClientSubscription
	{
		conmon_client_subscription* m_subscription;
		readonly ChannelType m_channel;
		readonly string m_deviceName;

		/// <summary>Wraps a native subscription of a client.</summary>
		public ClientSubscription(IntPtr subscription)
		{
			m_subscription = (conmon_client_subscription*)subscription.ToPointer();
			m_channel = m_subscription != null ? (ChannelType)NativeMethods.conmon_client_subscription_get_channel_type(m_subscription) : ChannelType.None;
			m_deviceName = m_subscription != null ? ToString(NativeMethods.conmon_client_subscription_get_device_name(m_subscription)) : null;
		}

		/// <summary>The subscription of a client to a channel of the named device; not valid when the client holds none.</summary>
		public ClientSubscription(IntPtr client, ChannelType channelType, string deviceName)
		{
			m_channel = channelType;
			m_deviceName = deviceName;
			using (var context = new msclr.interop.marshal_context())
			{
				m_subscription = NativeMethods.conmon_client_get_subscription((conmon_client*)client.ToPointer(), (ushort)channelType, context.marshal_as(deviceName));
			}
		}

		/// <summary>True when the client holds this subscription.</summary>
		public bool IsValid
		{
			get { return m_subscription != null; }
		}

		public ChannelType Channel
		{
			get { return m_channel; }
		}

		public string DeviceName
		{
			get { return m_deviceName; }
		}

		public RxStatus RxStatus
		{
			get { return m_subscription != null ? (RxStatus)NativeMethods.conmon_client_subscription_get_rxstatus(m_subscription) : RxStatus.None; }
		}

		/// <summary>The instance id of the subscribed device; null until it has been resolved.</summary>
		public InstanceId InstanceId
		{
			get
			{
				dante_instance_id* id = m_subscription != null ? NativeMethods.conmon_client_subscription_get_instance_id(m_subscription) : null;
				return id != null ? new InstanceId(id) : null;
			}
		}

		/// <summary>Where the subscribed device is reached; null while the client holds no subscription.</summary>
		public MultiNetworkEndpoint Addresses
		{
			get
			{
				conmon_endpoint_addresses_t* addresses = m_subscription != null ? NativeMethods.conmon_client_subscription_get_addresses(m_subscription) : null;
				return addresses != null ? new MultiNetworkEndpoint(addresses) : null;
			}
		}

		/// <summary>True when this subscription is to the given channel of the given device.</summary>
		public bool Matches(ChannelType channelType, string deviceName)
		{
			return m_channel == channelType && string.Equals(m_deviceName, deviceName, StringComparison.Ordinal);
		}

		/// <summary>True when both are subscriptions to the same channel of the same device.</summary>
		public bool Matches(ClientSubscription other)
		{
			return other != null && Matches(other.m_channel, other.m_deviceName);
		}

		/// <summary>Marks the subscription as no longer held by the client (it stays listed, not valid).</summary>
		public void Invalidate()
		{
			m_subscription = null;
		}

		public override string ToString()
		{
			return m_channel + "@" + m_deviceName + " (" + RxStatus + ")";
		}

		static string ToString(sbyte* chars)
		{
			return chars != null ? new string(chars) : null;
		}
	}
}
