using System.ComponentModel.Composition;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// Convenience class encapsulating all implementations available of IProvideDomains
    /// </summary>
    [Export]
    internal sealed class AspectProviderConditionInfo
    {
        /// <summary>
        /// Every provider is filled by MEF through a private setter and is null before composition
        /// completes.
        /// </summary>
        private DriveTableConditionInfo hostDomainsProvider;
        private PcitureStreamConditionInfo subHostDomainsProvider;
        private MethodServiceConditionInfo slotDomainsProvider;
        private EmulatorQueueConditionInfo ioDomainsProvider;
        private TreeNodeLoaderConditionInfo componentDomainsProvider;

        /// <summary>
        /// Convenience constructor
        /// </summary>
        public AspectProviderConditionInfo()
        {
        }

        /// <summary>
        /// Gets the host domain provider imported from MEF
        /// </summary>
        [Import]
        public DriveTableConditionInfo HostDomainsProvider
        {
            get { return hostDomainsProvider; }
            private set { hostDomainsProvider = value; }
        }

        /// <summary>
        /// Gets the subhost domain provider imported from MEF
        /// </summary>
        [Import]
        public PcitureStreamConditionInfo SubHostDomainsProvider
        {
            get { return subHostDomainsProvider; }
            private set { subHostDomainsProvider = value; }
        }

        /// <summary>
        /// Gets the slot domain provider imported from MEF
        /// </summary>
        [Import]
        public MethodServiceConditionInfo SlotDomainsProvider
        {
            get { return slotDomainsProvider; }
            private set { slotDomainsProvider = value; }
        }

        /// <summary>
        /// Gets the IO domain provider imported from MEF
        /// </summary>
        [Import]
        public EmulatorQueueConditionInfo IoDomainsProvider
        {
            get { return ioDomainsProvider; }
            private set { ioDomainsProvider = value; }
        }

        /// <summary>
        /// Gets the component domain provider imported from MEF
        /// </summary>
        [Import]
        public TreeNodeLoaderConditionInfo ComponentDomainsProvider
        {
            get { return componentDomainsProvider; }
            private set { componentDomainsProvider = value; }
        }
    }
}
