/*
 * Routing types handed to the native library. Subscription keeps device and channel names together
 * with native char copies owned by its marshal_context, and SubscriptionRequest and
 * BatchSubscriptionRequest carry them through the inherited request-with-callback path.
 * BatchSubscriptionRequest sizes a native block from a subscription count in AllocateResources and
 * releases it in FreeResources, so the pointer is usable only between those calls. Flow and its Rx
 * and Tx subclasses hold a native flow handle and a copied name. Result lists the native status
 * codes plus one value that exists only on the managed side.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;


using msclr.interop;
using static NativeMethods;

namespace DanteFacade
{
    namespace Routing
    {
        public class Subscription
        {
            /// <summary>A subscription to a channel of a device; null names stand for no subscription.</summary>
            public unsafe Subscription(string deviceName, string channelName)
            {
                m_deviceName = deviceName;
                m_channelName = channelName;
                // Each native copy is owned by m_marshalContext, which this object holds. A null
                // name leaves its pointer unset.
                if (deviceName != null) m_deviceNameChars = m_marshalContext.marshal_as(deviceName);
                if (channelName != null) m_channelNameChars = m_marshalContext.marshal_as(channelName);
            }

            public override string ToString()
            {
                StringBuilder str = new StringBuilder();
                // Null names print as "none". Device "Dev1" with channel "Ch2" gives "Ch2@Dev1",
                // and a null device gives "Ch2@none".
                string deviceNameString = (m_deviceName != null) ? m_deviceName : "none";
                string channelNameString = (m_channelName != null) ? m_channelName : "none";

                return str.Append(channelNameString).Append("@").Append(deviceNameString).ToString();
            }

            public string DeviceName
            {
                get { return m_deviceName; }
            }

            public unsafe SByte* DeviceNameChars
            {
                get { return m_deviceNameChars; }
            }

            public string ChannelName
            {
                get { return m_channelName; }
            }

            public unsafe SByte* ChannelNameChars
            {
                get { return m_channelNameChars; }
            }
            
            string m_deviceName;
            marshal_context m_marshalContext = new marshal_context();
            unsafe SByte* m_deviceNameChars;
            string m_channelName;
            unsafe SByte* m_channelNameChars;
        }

        public class SubscriptionRequest : RequestWithCallback<SubscriptionRequest>
        {
            public SubscriptionRequest(Subscription subscription)
            {
                m_subscription = subscription;
                // Stays zero until a native receive channel handle is assigned through the setter.
                m_rxChannelId = IntPtr.Zero;
            }

            public Subscription Subscription
            {
                get { return m_subscription; }
            }

            public IntPtr RxChannelId // dptr<fenrovo::dante::RxChannel>
            {
                get { return m_rxChannelId; }
                set { m_rxChannelId = value; }
            }
            
            public override string ToString()
            {
                Subscription value = m_subscription;
                // Appends the subscription's channel@device text to the base description.
                return base.ToString() + " " + value;
            }

            Subscription m_subscription;
            IntPtr m_rxChannelId; // dptr<fenrovo::dante::RxChannel>
        }

        public partial class BatchSubscriptionRequest : RequestWithCallback<BatchSubscriptionRequest>
        {
            public BatchSubscriptionRequest(IProvidesSubscriptionBatch subscriptionBatch)
            {
                m_subscriptionBatch = subscriptionBatch;
                m_pointerToBatch = IntPtr.Zero;
            }

            public IProvidesSubscriptionBatch SubscriptionBatch
            {
                get { return m_subscriptionBatch; }
            }

            public override string ToString()
            {
                IProvidesSubscriptionBatch value = m_subscriptionBatch;
                return base.ToString() + " " + value;
            }

            internal unsafe IntPtr AllocateResources(int subscriptionsCount)
            {
                // A negative count converts to a very large unsigned value and so lands in the
                // saturating branch below.
                UInt64 sizeOfBatch = (UInt64)subscriptionsCount;
                
                UInt64 sizeOfBatchBytes;
                // This is the largest count whose product with 66 still fits in UInt64, since
                // 18446744073709551615 / 66 rounds down to it. Larger counts saturate to
                // UInt64.MaxValue instead of wrapping to a small size. For example, 3
                // subscriptions request 198 bytes.
                if (sizeOfBatch <= 279496122328932600)
                {
                    sizeOfBatchBytes = sizeOfBatch * 66UL; 
                }
                else
                {
                    sizeOfBatchBytes = UInt64.MaxValue;  
                }
                
                dr_batch_subscription *ptrFixed = (dr_batch_subscription *)dr_allocate_block(sizeOfBatchBytes);
                // Only the most recent block is kept, and it is the one FreeResources releases.
                m_pointerToBatch = new IntPtr(ptrFixed);
                
                return m_pointerToBatch;
            }

            internal override unsafe void FreeResources()
            {
                dr_batch_subscription *ptrFixed = (dr_batch_subscription *)(m_pointerToBatch).ToPointer();

                // A zero pointer means nothing is held, so repeated calls do nothing. Resetting to
                // zero afterwards keeps the block from being freed twice.
                if (ptrFixed != null)
                {
                    dr_free_block(ptrFixed);
                    m_pointerToBatch = new IntPtr(0);
                }
            }

            IProvidesSubscriptionBatch m_subscriptionBatch;

            IntPtr m_pointerToBatch;
        }

        public interface IProvidesSubscriptionBatch
        {
            /// <summary>
            /// Maps each receive channel to the subscription it should be given.
            /// </summary>
            Dictionary<RxChannel, Subscription> Batch { get; }
        }
    
        public abstract class Flow
        {
            public string Name
            {
                get { return m_name; }
            }
            
            /// <summary>
            /// Returns the native handle, which is zero after ProcessIdInvalidated.
            /// </summary>
            public IntPtr GetId() // dptr<DDMConfigurationFlow>
            {
                return m_id;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public abstract bool RefreshProperties();
            public abstract Format GetFormat();

            internal abstract UInt16 DanteId { get; } // dimension<DDMConfigurationFlow>

            protected Flow(IntPtr id) // dptr<DDMConfigurationFlow>
            {
                m_id = id;
            }
            
            protected void ProcessIdInvalidated()
            {
                // Later GetId calls return zero.
                m_id = new IntPtr(0);
            }

            protected unsafe void SetName(SByte* chars)
            {
                // Copies the null-terminated native characters into a managed string, so the name
                // does not depend on the native buffer afterwards.
                m_name = new string(chars);
            }

            IntPtr m_id; // dptr<DDMConfigurationFlow>
            string m_name;
        }

        public abstract partial class RxFlow : Flow, IDisposable
        {
            static readonly string InterrogationErrorString = "RxFlow can not currently be interrogated";

            [return: MarshalAs(UnmanagedType.U1)]
            public override bool RefreshProperties()
            {
                // Reports false without refreshing anything.
                return false;
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    // Native release happens only on an explicit Dispose; when disposing is false
                    // nothing is released.
                    MarshalledDispose();
                }
            }
            
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        public abstract partial class TxFlow : Flow, IDisposable
        {
            static readonly string InterrogationErrorString = "TxFlow can not currently be interrogated";

            /// <summary>
            /// Subclasses turn a native TxChannel handle into its managed TxChannel.
            /// </summary>
            protected abstract TxChannel GetTxChannel(IntPtr handle); // dptr<fenrovo::dante::TxChannel>

            [return: MarshalAs(UnmanagedType.U1)]
            public override bool RefreshProperties()
            {
                // Reports false without refreshing anything.
                return false;
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    MarshalledDispose();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        public class FlowDestination
        {
            /// <summary>
            /// Stores only the managed names and makes no native copies, unlike Subscription.
            /// </summary>
            public FlowDestination(string deviceName, string flowName)
            {
                m_deviceName = deviceName;
                m_flowName = flowName;
            }

            public string DeviceName
            {
                get { return m_deviceName; }
            }

            public string FlowName
            {
                get { return m_flowName; }
            }

            string m_deviceName;
            string m_flowName;
        }
    }

    public enum Result
    {
        /// <summary>
        /// Codes run consecutively from 0 to 48.
        /// </summary>
        Success = 0,
        Done = 1,
        System = 2,

        InvalidParameter = 3,
        InvalidData = 4,
        InvalidState = 5,
        NoMemory = 6,
        Interrupted = 7,
        Truncated = 8,
        NotSupported = 9,
        TimedOut = 10,
        NotFound = 11,

        DnsSdFail = 12,
        Range = 13,

        Policy = 14,
        Version = 15,
        Access = 16,

        AddrInUse = 17,
        AddrNotAvail = 18,
        AfNoSupport = 19,
        Already = 20,
        BadF = 21,
        ConnAborted = 22,
        ConnRefused = 23,
        ConnReset = 24,
        DestAddrReq = 25,
        Fault = 26,
        HostUnreach = 27,
        InProgress = 28,
        IsConn = 29,
        MFile = 30,
        MsgSize = 31,
        NetDown = 32,
        NetReset = 33,
        NetUnreach = 34,
        NoBufs = 35,
        NoData = 36,
        NoDev = 37,
        NoProtoOpt = 38,
        NoRecovery = 39,
        NotConn = 40,
        NotInitialised = 41,
        NotSock = 42,
        ProtoNoSupport = 43,
        Prototype = 44,
        ShutDown = 45,
        SockNoSupport = 46,
        TryAgain = 47,
        NotRunning = 48,

        /// <summary>
        /// One past NotRunning, so it equals the count of codes 0 to 48.
        /// </summary>
        NumErrors = 49,

        /// <summary>
        /// Not a native code: a pending request cancelled on the managed side before the native
        /// side answered.
        /// </summary>
        Cancelled = 50,
    }
}
