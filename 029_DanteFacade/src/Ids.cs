using System;
using System.Linq;

namespace DanteFacade
{
    /// <summary>An id held as its bytes (in network order), compared by value.</summary>
    public class ByteArrayId : IEquatable<ByteArrayId>
    {
        readonly byte[] m_bytes;

        public ByteArrayId(byte[] bytes)
        {
            if (bytes == null) throw new ArgumentNullException("bytes");
            m_bytes = (byte[])bytes.Clone();
        }

        protected unsafe ByteArrayId(byte* bytes, int length)
        {
            m_bytes = new byte[length];
            for (int i = 0; i < length; i++) m_bytes[i] = bytes[i];
        }

        public byte[] Bytes
        {
            get { return (byte[])m_bytes.Clone(); }
        }

        /// <summary>True when every byte is zero.</summary>
        public bool IsEmpty
        {
            get { return m_bytes.All(b => b == 0); }
        }

        public bool Equals(ByteArrayId other)
        {
            return !ReferenceEquals(other, null) && m_bytes.SequenceEqual(other.m_bytes);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ByteArrayId);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (byte b in m_bytes) hash = hash * 31 + b;
            return hash;
        }

        public static bool operator ==(ByteArrayId a, ByteArrayId b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(ByteArrayId a, ByteArrayId b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return BitConverter.ToString(m_bytes).Replace('-', ':').ToLowerInvariant();
        }
    }

    /// <summary>A 64-bit Dante id (dante_id64: vendor and model ids).</summary>
    public class Id64 : ByteArrayId
    {
        public Id64(params byte[] bytes) : base(bytes)
        {
            if (bytes.Length != 8) throw new ArgumentException("An Id64 has 8 bytes", "bytes");
        }

        public unsafe Id64(byte* bytes) : base(bytes, 8)
        {
        }
    }

    /// <summary>The 8-byte id of a Dante device (dante_device_id).</summary>
    public class DeviceId : ByteArrayId
    {
        public DeviceId(params byte[] bytes) : base(bytes)
        {
        }

        public unsafe DeviceId(dante_device_id* id) : base(id->data, 8)
        {
        }
    }

    /// <summary>The id of a Dante process: its device id and process id (dante_instance_id).</summary>
    public class InstanceId : IEquatable<InstanceId>
    {
        public InstanceId(DeviceId deviceId, ushort processId)
        {
            DanteDeviceId = deviceId;
            ProcessId = processId;
        }

        public unsafe InstanceId(dante_instance_id* id) : this(*id)
        {
        }

        public unsafe InstanceId(dante_instance_id id) : this(new DeviceId(&id.device_id), id.process_id)
        {
        }

        public DeviceId DanteDeviceId { get; }

        public ushort ProcessId { get; }

        /// <summary>False when the device id is all zeros: such an id names no device.</summary>
        public bool IsValid => !DanteDeviceId.IsEmpty;

        public bool Equals(InstanceId other)
        {
            return !ReferenceEquals(other, null) && DanteDeviceId == other.DanteDeviceId && ProcessId == other.ProcessId;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as InstanceId);
        }

        public override int GetHashCode()
        {
            return DanteDeviceId.GetHashCode() * 31 + ProcessId;
        }

        public override string ToString()
        {
            return DanteDeviceId + "/" + ProcessId;
        }
    }

    /// <summary>The receive status of a subscription, as the native rx status codes.</summary>
    public enum RxStatus
    {
        None = 0,
        Unresolved = 1,
        Resolved = 2,
        ResolveFail = 3,
        SubscribeSelf = 4,
        Dynamic = 9,
        Static = 10,
        Manual = 14,
        NoConnection = 15,
        ChannelFormat = 16,
        BundleFormat = 17,
        NoRx = 18,
        RxFail = 19,
        NoTx = 20,
        TxFail = 21,

        // The receive statuses 008's PrintDevice filters ConMon subscriptions by (PrintDeviceSubscriptionsCommand); no
        // native code is known for them, so they only follow the native ones.
        kRxResultFlagTxEqualsRx,
        kRxResultFlagSubscribed,
        kRxResultFlagSpecificFlowsFailed,
        kRxResultFlagMaxChannelsReached,
        kSubscribed,
        kSubscribing,
        kUnsubscribed,
        kMaximumChannelsReached,
        kRxSubscriptionIncompatible,
        kRxSubscriptionInProgress,

        // The statuses 007's KeepaliveServer maps a keep-alive subscription's status from; no
        // native code is known for them either.
        CommsError,
        InvalidReply,
        InvalidChannel,
        Unicast,
        Multicast,
    }
}
