/*
 * Lazily created singleton that builds and holds the chain of logical domain providers. The host
 * provider feeds the sub-host provider, which feeds the slot provider, while the IO and component
 * builders stand alone. Only the host provider is exposed publicly, through IProvidesLogicalsHost.
 * The others are internal to the assembly.
 */
using SolraLor;
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.SolraLor.Logicals
{
    public sealed class LogicalDomainsProviders
    {
        private static readonly Lazy<LogicalDomainsProviders> SingletonInstance =
            new Lazy<LogicalDomainsProviders>(() => new LogicalDomainsProviders());

        private readonly LogicalsHostProvider m_hostDomainsProvider;
        private readonly LogicalSubHostsProvider m_subHostDomainsProvider;
        private readonly LogicalSlotsProvider m_slotDomainsProvider;
        private readonly LogicalIoDomainsBuilder m_ioDomainsProvider;
        private readonly ComponentDomainsBuilder m_componentDomainsProvider;

        public static LogicalDomainsProviders Instance { get { return SingletonInstance.Value; } }

        private LogicalDomainsProviders()
        {
            m_hostDomainsProvider = new LogicalsHostProvider();
            // Order matters here: this reads the field through HostDomainsProvider, so it must
            // follow the host provider's assignment, and the slot provider likewise needs the
            // sub-host provider assigned first.
            m_subHostDomainsProvider = new LogicalSubHostsProvider(HostDomainsProvider);
            m_slotDomainsProvider = new LogicalSlotsProvider(SubHostDomainsProvider);
            
            m_ioDomainsProvider = new LogicalIoDomainsBuilder();
            m_componentDomainsProvider = new ComponentDomainsBuilder();
        }

        internal LogicalsHostProvider HostDomainsProvider { get { return m_hostDomainsProvider; } }

        /// <summary>
        /// Same object as HostDomainsProvider, narrowed to its interface for callers outside the
        /// assembly.
        /// </summary>
        public IProvidesLogicalsHost HostProvider { get { return HostDomainsProvider; } }

        internal LogicalSubHostsProvider SubHostDomainsProvider
        {
            get
            {
                return m_subHostDomainsProvider;
            }
        }

        internal LogicalSlotsProvider SlotDomainsProvider
        {
          get { return m_slotDomainsProvider; }
        }

        internal LogicalIoDomainsBuilder IoDomainsProvider { get { return m_ioDomainsProvider; } }
        internal ComponentDomainsBuilder ComponentDomainsProvider { get { return m_componentDomainsProvider; } }
    }
}
