/*
 * Groups the five domain providers for host, sub-host, slot, IO and component into one MEF export,
 * so a consumer can reach all of them through a single import. Each provider reaches its field
 * through property injection on a private setter. The parameterless constructor leaves every field
 * null until composition has run.
 */
namespace SolraLor
{
    using System.ComponentModel.Composition;

    /// <summary>
    /// No PartCreationPolicy is given, so the export uses MEF's default of Any and the importer
    /// decides whether the instance is shared.
    /// </summary>
    [Export]
    internal sealed class BookmarkTokenServerLayout
    {
        DialogInfoServerLayout hostDomainsProvider;

        IconContextServerLayout subHostDomainsProvider;

        PaneServerLayout slotDomainsProvider;

        StoreLoaderServerLayout ioDomainsProvider;

        AssistantLayoutServerLayout componentDomainsProvider;

        public BookmarkTokenServerLayout()
        {
        }

        /// <summary>
        /// MEF can assign imports through a private setter, while code outside composition cannot
        /// replace the provider.
        /// </summary>
        [Import]
        public DialogInfoServerLayout HostDomainsProvider
        {
            get
            {
                return this.hostDomainsProvider;
            }

            private set
            {
                this.hostDomainsProvider = value;
            }
        }

        [Import]
        public IconContextServerLayout SubHostDomainsProvider
        {
            get
            {
                return this.subHostDomainsProvider;
            }

            private set
            {
                this.subHostDomainsProvider = value;
            }
        }

        [Import]
        public PaneServerLayout SlotDomainsProvider
        {
            get
            {
                return this.slotDomainsProvider;
            }

            private set
            {
                this.slotDomainsProvider = value;
            }
        }

        [Import]
        public StoreLoaderServerLayout IoDomainsProvider
        {
            get
            {
                return this.ioDomainsProvider;
            }

            private set
            {
                this.ioDomainsProvider = value;
            }
        }

        [Import]
        public AssistantLayoutServerLayout ComponentDomainsProvider
        {
            get
            {
                return this.componentDomainsProvider;
            }

            private set
            {
                this.componentDomainsProvider = value;
            }
        }
    }
}
