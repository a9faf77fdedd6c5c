/*
 * Builds the WCF bindings that services use: a named-pipe binding and a TCP binding with no
 * security, buffered transfer, 60-second open, close and send timeouts, and a very long receive
 * timeout. The large-message variants start from these defaults and raise the buffer and message
 * size limits to Int32.MaxValue. The TCP variant also turns on an ordered reliable session. Each
 * call returns new binding objects, so changing one endpoint's binding does not affect another's.
 */
namespace PRIRORA.NetworkUtils
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Xml;

    public static class DefaultBindings
    {
        /// <summary>
        /// Used for open, close and send timeouts; ReceiveTimeout uses ReceiveMaxTimeSpan instead.
        /// </summary>
        public const double DefaultTimeoutSeconds = 60;

        // ReceiveTimeout has a maximum allowed length of 24.20:31:23.6470000
        // For connections where TransferMode is not Streamed, ReceiveTimeout must be greater or equal to TimeSpan(DefaultTimeout.Ticks + TimeSpan.TicksPerSecond)
        // For connections where Transfermode is Streamed, ReceiveTimeout must be greater or equal to TimeSpan(0);
        public static readonly TimeSpan ReceiveMaxTimeSpan = new TimeSpan(24, 20, 31, 23);

        public static Binding[] GetServiceBindings()
        {
            // Index 0 is always the named-pipe binding and index 1 the TCP binding.
            return new Binding[] { MakeDefaultNetPipeBinding(), MakeDefaultTcpBinding() };
        }

        public static Binding[] GetLargeMessageServiceBindings()
        {
            var npb = MakeDefaultNetPipeBinding();
            var nb = MakeDefaultTcpBinding();

            // The casts hold because the Make methods construct exactly these concrete types.
            ConfigNetPipeBindingForLargeMessages((NetNamedPipeBinding)npb);
            ConfigTcpBindingForLargeMessages((NetTcpBinding)nb);

            return new Binding[] { npb, nb };
        }

        public static Binding MakeLargeMessageTcpBinding()
        {
            Binding b = MakeDefaultTcpBinding();
            ConfigTcpBindingForLargeMessages((NetTcpBinding)b);

            return b;
        }

        public static Binding MakeLargeMessageNetPipeBinding()
        {
            Binding b = MakeDefaultNetPipeBinding();
            ConfigNetPipeBindingForLargeMessages((NetNamedPipeBinding)b);

            return b;
        }

        public static Binding MakeDefaultTcpBinding()
        {
            // StrongWildcard accepts any host name in the address. MaxConnections and
            // ListenBacklog cap pooled connections and pending accepts at 10 each.
            return new NetTcpBinding()
            {
                Security = new NetTcpSecurity
                {
                    Mode = SecurityMode.None,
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
                ReaderQuotas = BuildBindingReaderQuotas(),
            };
        }

        public static Binding MakeDefaultNetPipeBinding()
        {
            return new NetNamedPipeBinding()
            {
                Security = new NetNamedPipeSecurity
                {
                    Mode = NetNamedPipeSecurityMode.None,
                },
                TransferMode = TransferMode.Buffered,
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                TransactionFlow = false,
                MaxConnections = 10,
                CloseTimeout = TimeSpan.FromSeconds(DefaultTimeoutSeconds),
                OpenTimeout = TimeSpan.FromSeconds(DefaultTimeoutSeconds),
                SendTimeout = TimeSpan.FromSeconds(DefaultTimeoutSeconds),
                ReceiveTimeout = ReceiveMaxTimeSpan,
                ReaderQuotas = BuildBindingReaderQuotas(),
            };
        }

        /// <summary>
        /// Each call returns a new quotas object, so bindings never share one. MaxDepth 32 limits
        /// element nesting while the size quotas are effectively unlimited.
        /// </summary>
        public static XmlDictionaryReaderQuotas BuildBindingReaderQuotas()
        {
            return new XmlDictionaryReaderQuotas
            {
                MaxArrayLength = Int32.MaxValue,
                MaxDepth = 32,
                MaxStringContentLength = Int32.MaxValue,
                MaxBytesPerRead = Int32.MaxValue,
                MaxNameTableCharCount = Int32.MaxValue,
            };
        }

        private static void ConfigTcpBindingForLargeMessages(NetTcpBinding netTcpBinding)
        {
            // Int32.MaxValue is 2,147,483,647 bytes. Buffered transfer requires MaxBufferSize to
            // equal MaxReceivedMessageSize, so both are raised together.
            netTcpBinding.MaxBufferPoolSize = Int32.MaxValue; // 2^31 -1
            netTcpBinding.MaxBufferSize = Int32.MaxValue; // equals integer.Max()
            netTcpBinding.MaxReceivedMessageSize = Int32.MaxValue;
            // Delivers messages in send order and ends a session that stays idle for 10 minutes.
            netTcpBinding.ReliableSession = new OptionalReliableSession()
            {
                Enabled = true,
                Ordered = true,
                InactivityTimeout = TimeSpan.FromMinutes(10),
            };
            // Same values as BuildBindingReaderQuotas, set again here as a fresh object.
            netTcpBinding.ReaderQuotas = new XmlDictionaryReaderQuotas
            {
                MaxArrayLength = Int32.MaxValue,
                MaxDepth = 32,
                MaxStringContentLength = Int32.MaxValue,
                MaxBytesPerRead = Int32.MaxValue,
                MaxNameTableCharCount = Int32.MaxValue,
            };
        }

        private static void ConfigNetPipeBindingForLargeMessages(NetNamedPipeBinding netNamePipeBinding)
        {
            // Unlike the TCP variant, this keeps the reader quotas from MakeDefaultNetPipeBinding
            // and adds no reliable session.
            netNamePipeBinding.MaxBufferPoolSize = Int32.MaxValue; // 2^31 -1
            netNamePipeBinding.MaxBufferSize = Int32.MaxValue; // equals integer.Max()
            netNamePipeBinding.MaxReceivedMessageSize = Int32.MaxValue;
        }
    }
}
