using System;
using System.Linq;

namespace DanteFacade.ConMon
{
	/// <summary>The body of a ConMon message, held as its bytes.</summary>
	public class MessagePayload
	{
		/// <summary>The largest body a ConMon control or monitoring message can carry on any connection.</summary>
		public const uint MaxStaticSizeBytes = 1448u;

		readonly byte[] m_data;

		public MessagePayload(byte[] data)
		{
			if (data == null) throw new ArgumentNullException("data");
			if (data.Length > MaxSizeBytes) throw new ArgumentException("A message payload holds at most " + MaxSizeBytes + " bytes.", "data");
			m_data = (byte[])data.Clone();
		}

		/// <summary>The largest body the connected ConMon server takes for a control message.</summary>
		public static uint MaxSizeBytes
		{
			get { return Client.ControlMessageMaxBodySizeBytes; }
		}

		/// <summary>The largest body the connected ConMon server takes for a control message.</summary>
		public static uint MaxControlSizeBytes
		{
			get { return Client.ControlMessageMaxBodySizeBytes; }
		}

		/// <summary>The largest body the connected ConMon server takes for a monitoring message.</summary>
		public static uint MaxMonitoringSizeBytes
		{
			get { return Client.MonitoringMessageMaxBodySizeBytes; }
		}

		public byte[] Data
		{
			get { return (byte[])m_data.Clone(); }
		}

		public int Length
		{
			get { return m_data.Length; }
		}
	}

	/// <summary>A ConMon message to send: to one device by name, or to every subscriber when no device is named.</summary>
	public class TxMessage
	{
		public TxMessage(Id64 vendorId, MessagePayload payload) : this(null, vendorId, payload, null)
		{
		}

		public TxMessage(Id64 vendorId, MessagePayload payload, string description) : this(null, vendorId, payload, description)
		{
		}

		public TxMessage(string destinationDeviceName, Id64 vendorId, MessagePayload payload) : this(destinationDeviceName, vendorId, payload, null)
		{
		}

		public TxMessage(string destinationDeviceName, Id64 vendorId, MessagePayload payload, string description)
		{
			if (vendorId == null) throw new ArgumentNullException("vendorId");
			if (payload == null) throw new ArgumentNullException("payload");
			DestinationDeviceName = destinationDeviceName;
			VendorId = vendorId;
			Payload = payload;
			Description = description;
		}

		/// <summary>The device the message goes to; null for a message to all subscribers.</summary>
		public string DestinationDeviceName { get; }

		public Id64 VendorId { get; }

		public MessagePayload Payload { get; }

		/// <summary>What the message is for, for traces; may be null.</summary>
		public string Description { get; }

		public override string ToString()
		{
			return (Description ?? "message") + " (" + Payload.Length + " bytes) to " + (DestinationDeviceName ?? "all");
		}
	}

	/// <summary>A request to send a <see cref="TxMessage"/>; answered once the ConMon server has taken it.</summary>
	public class TxMessageRequest : RequestWithCallback<TxMessageRequest>
	{
		public TxMessageRequest(TxMessage message)
		{
			if (message == null) throw new ArgumentNullException("message");
			Message = message;
		}

		public TxMessage Message { get; }

		public override string ToString()
		{
			return base.ToString() + " " + Message;
		}
	}

	/// <summary>The head of a received ConMon message.</summary>
	public unsafe class MessageHead
	{
		internal MessageHead(conmon_message_head* head)
		{
			conmon_vendor_id_t* vendorId = NativeMethods.conmon_message_head_get_vendor_id(head);
			VendorId = vendorId != null ? new VendorId((byte*)vendorId) : null;
			dante_instance_id* source = NativeMethods.conmon_message_head_get_source(head);
			SourceDeviceId = source != null ? new InstanceId(source).DanteDeviceId : null;
			BodySize = NativeMethods.conmon_message_head_get_body_size(head);
		}

		public VendorId VendorId { get; }

		/// <summary>The device that sent the message; null when the head names none.</summary>
		public DeviceId SourceDeviceId { get; }

		public ushort BodySize { get; }
	}

	/// <summary>A received ConMon message: its head and a copy of its body.</summary>
	public unsafe class RxMessage
	{
		internal RxMessage(conmon_message_head* head, conmon_message_body_t* body)
		{
			Head = new MessageHead(head);
			byte[] data = new byte[Head.BodySize];
			for (int i = 0; i < data.Length; i++) data[i] = ((byte*)body)[i];
			Payload = new MessagePayload(data);
		}

		public MessageHead Head { get; }

		public MessagePayload Payload { get; }
	}

	/// <summary>A received metering message: the peak levels of a device's channels.</summary>
	public unsafe class MeteringRxMessage : RxMessage
	{
		internal MeteringRxMessage(conmon_message_head* head, conmon_message_body_t* body) : base(head, body)
		{
			byte version;
			ushort numTxChannels, numRxChannels;
			uint result = NativeMethods.conmon_metering_message_parse(body, &version, &numTxChannels, &numRxChannels);
			byte* peaks = result == 0 ? NativeMethods.conmon_metering_message_get_peaks_const(body, 0) : null;
			TxPeaks = new byte[peaks != null ? numTxChannels : 0];
			RxPeaks = new byte[peaks != null ? numRxChannels : 0];
			if (peaks != null)
			{
				for (int i = 0; i < numTxChannels; i++) TxPeaks[i] = peaks[i];
				for (int i = 0; i < numRxChannels; i++) RxPeaks[i] = peaks[numTxChannels + i];
			}
		}

		public byte[] TxPeaks { get; }

		public byte[] RxPeaks { get; }

		/// <summary>The levels of the device's transmit channels, in channel order.</summary>
		public MeterValue[] GetTxMeterValues()
		{
			return TxPeaks.Select(MeterValue.FromPeak).ToArray();
		}

		/// <summary>The levels of the device's receive channels, in channel order.</summary>
		public MeterValue[] GetRxMeterValues()
		{
			return RxPeaks.Select(MeterValue.FromPeak).ToArray();
		}
	}

	/// <summary>A request to start or stop receiving the monitoring messages of one channel and direction.</summary>
	public class MonitoringMessageRequest : RequestWithCallback<MonitoringMessageRequest>
	{
		public MonitoringMessageRequest(ChannelType channelType, ChannelDirection channelDirection, bool enable)
		{
			Channel = channelType;
			Direction = channelDirection;
			Status = enable;
		}

		public ChannelType Channel { get; }

		public ChannelDirection Direction { get; }

		/// <summary>True to start receiving, false to stop.</summary>
		public bool Status { get; }

		public override string ToString()
		{
			return base.ToString() + " " + Channel + "/" + Direction + (Status ? " on" : " off");
		}
	}

	/// <summary>The id of the vendor a ConMon message belongs to (conmon_vendor_id: 8 bytes, shorter ids zero-padded).</summary>
	public class VendorId : Id64
	{
		public VendorId(byte[] bytes) : base(Pad(bytes))
		{
		}

		public unsafe VendorId(byte* bytes) : base(bytes)
		{
		}

		static byte[] Pad(byte[] bytes)
		{
			var padded = new byte[8];
			Array.Copy(bytes, padded, Math.Min(bytes.Length, 8));
			return padded;
		}
	}

	/// <summary>A request to subscribe a client to (or unsubscribe it from) a channel of the named device.</summary>
	public class SubscriptionRequest : RequestWithCallback<SubscriptionRequest>
	{
		public SubscriptionRequest(ChannelType channel, string deviceName)
		{
			Channel = channel;
			DeviceName = deviceName;
		}

		public ChannelType Channel { get; }

		public string DeviceName { get; }

		public override string ToString()
		{
			return base.ToString() + " " + Channel + "@" + DeviceName;
		}
	}

	/// <summary>A request to subscribe to a channel of every device on the network.</summary>
	public class GlobalSubscriptionRequest : RequestWithCallback<GlobalSubscriptionRequest>
	{
		public GlobalSubscriptionRequest(ChannelType channelType)
		{
			Channel = channelType;
		}

		public ChannelType Channel { get; }

		public override string ToString()
		{
			return base.ToString() + " " + Channel;
		}
	}
}
