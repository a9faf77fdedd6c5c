/*
 * Builds the WCF bindings that the services use: an unsecured named-pipe binding and an unsecured
 * TCP binding, both buffered, with the same timeouts and reader quotas. Large-message variants
 * take these defaults and raise their buffer and message-size limits to Int32.MaxValue through
 * LargeMessagify. GetServiceBindings and GetLargeMessageServiceBindings return the pipe binding
 * first and the TCP binding second. Callers that need a single transport use the MakeDefault or
 * MakeLargeMessage methods.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace PRIRORA.NetworkUtils.Platform
{
    public static class DefaultBindings
    {
        public const double DefaultTimeoutSeconds = 60;
        /// <summary>
        /// By the TimeSpan constructor this is 24 days, 20 hours, 31 minutes and 23 seconds. Both
        /// default bindings use it as their ReceiveTimeout.
        /// </summary>
        public static readonly TimeSpan ReceiveMaxTimeSpan = new TimeSpan(24, 20, 31, 23); // for servers only
        public static Binding[] GetServiceBindings()
        {
            return new Binding[]
            {
                MakeDefaultNetPipeBinding(),
                MakeDefaultTcpBinding()
            };
        }
        public static Binding[] GetLargeMessageServiceBindings() // to use with new client and old client on an old EEM, we need to make this even larger.
        {
            var netPipeBinding = MakeDefaultNetPipeBinding();
            var tcpBinding = MakeDefaultTcpBinding();
            // These casts hold because the MakeDefault methods construct a NetNamedPipeBinding and
            // a NetTcpBinding, even though they are typed as Binding.
            LargeMessagify((NetNamedPipeBinding)netPipeBinding);
            LargeMessagify((NetTcpBinding)tcpBinding);
            return new Binding[]
            {
                netPipeBinding,
                tcpBinding
            };
        }
        public static Binding MakeLargeMessageTcpBinding()
        {
            var tcpBinding = MakeDefaultTcpBinding();
            LargeMessagify((NetTcpBinding)tcpBinding);
            return tcpBinding;
        }
        public static Binding MakeLargeMessageNetPipeBinding()
        {
            var netPipeBinding = MakeDefaultNetPipeBinding();
            LargeMessagify((NetNamedPipeBinding)netPipeBinding);
            return netPipeBinding;
        }
        
        public static Binding MakeDefaultTcpBinding()
        {
            // Security is off and transfer is buffered, so a whole message is held in memory.
            // MaxConnections and ListenBacklog both limit the binding to 10, and only
            // ReceiveTimeout differs from the 60-second default.
            return new NetTcpBinding
            {
                Security =
                {
                    Mode = SecurityMode.None
                },
                TransferMode = TransferMode.Buffered,
                TransactionFlow = false,
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                MaxConnections = 10,
                ListenBacklog = 10,
                CloseTimeout = TimeSpan.FromSeconds(DefaultTimeoutSeconds),
                OpenTimeout = TimeSpan.FromSeconds(DefaultTimeoutSeconds),
                SendTimeout = TimeSpan.FromSeconds(DefaultTimeoutSeconds),
                ReceiveTimeout = ReceiveMaxTimeSpan,
                ReaderQuotas = BuildBindingReaderQuotas()
            };
        }
        public static Binding MakeDefaultNetPipeBinding()
        {
            return new NetNamedPipeBinding
            {
                // secure against... nothing on localhost.
                Security =
                {
                    Mode = NetNamedPipeSecurityMode.None
                },
                TransferMode = TransferMode.Buffered,
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                TransactionFlow = false,
                MaxConnections = 10,
                CloseTimeout = TimeSpan.FromSeconds(DefaultTimeoutSeconds), // the time to Abort client-side session comms on "Close".
                OpenTimeout = TimeSpan.FromSeconds(DefaultTimeoutSeconds), // the time to abort server-side session on 1) aborting open client 2) client Close. Abort instead of close on both since signal to middleware app in destructor at time of client abort (in 1) and Close (in 3).
                SendTimeout = TimeSpan.FromSeconds(DefaultTimeoutSeconds),
                ReceiveTimeout = ReceiveMaxTimeSpan, // no particular reason for implicitly infinite timeout here. But see OpenTimeout.
                ReaderQuotas = BuildBindingReaderQuotas()
            };
        }
        /// <summary>
        /// Every quota except MaxDepth is lifted to Int32.MaxValue. Nesting deeper than 32 levels
        /// is therefore still rejected when a message is read.
        /// </summary>
        public static XmlDictionaryReaderQuotas BuildBindingReaderQuotas()
        {
            return new XmlDictionaryReaderQuotas()
            {
                MaxArrayLength = Int32.MaxValue,
                MaxDepth = 32,
                MaxStringContentLength = Int32.MaxValue,
                MaxBytesPerRead = Int32.MaxValue,
                MaxNameTableCharCount = Int32.MaxValue
            };
        }
        /// <summary>
        /// On TCP this raises the buffer sizes together with the received size, since buffered
        /// transfer requires MaxBufferSize to equal MaxReceivedMessageSize. It also turns on an
        /// ordered reliable session that times out after 10 minutes of inactivity. The new quotas
        /// it assigns carry the same values that BuildBindingReaderQuotas already set.
        /// </summary>
        private static void LargeMessagify(NetTcpBinding tcpBinding)
        {
            tcpBinding.MaxBufferPoolSize = Int32.MaxValue;
            tcpBinding.MaxBufferSize = Int32.MaxValue;
            tcpBinding.MaxReceivedMessageSize = Int32.MaxValue;
            tcpBinding.ReliableSession = new OptionalReliableSession
            {
                Enabled = true,
                Ordered = true,
                InactivityTimeout = TimeSpan.FromMinutes(10)
            };
            tcpBinding.ReaderQuotas = new XmlDictionaryReaderQuotas
            {
                MaxArrayLength = Int32.MaxValue,
                MaxDepth = 32,
                MaxStringContentLength = Int32.MaxValue,
                MaxBytesPerRead = Int32.MaxValue,
                MaxNameTableCharCount = Int32.MaxValue
            };
        }
        /// <summary>
        /// Unlike the TCP overload, this one only raises the size limits. The pipe binding gets no
        /// reliable session and keeps its quotas from the default binding.
        /// </summary>
        private static void LargeMessagify(NetNamedPipeBinding netPipeBinding)
        {
            netPipeBinding.MaxBufferPoolSize = Int32.MaxValue;
            netPipeBinding.MaxBufferSize = Int32.MaxValue;
            netPipeBinding.MaxReceivedMessageSize = Int32.MaxValue;
        }
    }
}
