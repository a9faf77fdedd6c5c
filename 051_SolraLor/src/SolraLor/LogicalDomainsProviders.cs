/*
 * Gathers the five domain providers into one MEF export, so a consumer imports this object instead
 * of each provider separately. MEF fills each property through its private setter during
 * composition. Providers exported with the shared creation policy are the same instances every
 * other importer receives.
 */
using System.ComponentModel.Composition;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Provides a single point of access to the various MEF provided components
    /// of the IO backplane MEF library extension.
    /// </summary>
    [Export]
    internal sealed class LogicalDomainsProviders
    {
        /// <summary>
        /// Each field backs the imported property of the same type and is null until MEF
        /// composition has satisfied the imports.
        /// </summary>
        private LogicalsHostDomainsProvider _hostDomainsProvider;
        private ComponentHelperMemoryResolver _subHostDomainsProvider;
        private SlotDomainsProvider _slotDomainsProvider;
        private IoDomainsProvider _ioDomainsProvider;
        private ComponentDomainsProvider _componentDomainsProvider;

        /// <summary>
        /// The setter is private, so only MEF composition can assign the provider.
        /// </summary>
        [Import]
        public LogicalsHostDomainsProvider HostDomainsProvider
        {
            get { return _hostDomainsProvider; }
            private set { _hostDomainsProvider = value; }
        }

        [Import]
        public ComponentHelperMemoryResolver SubHostDomainsProvider
        {
            get { return _subHostDomainsProvider; }
            private set { _subHostDomainsProvider = value; }
        }

        [Import]
        public SlotDomainsProvider SlotDomainsProvider
        {
            get { return _slotDomainsProvider; }
            private set { _slotDomainsProvider = value; }
        }

        [Import]
        public IoDomainsProvider IoDomainsProvider
        {
            get { return _ioDomainsProvider; }
            private set { _ioDomainsProvider = value; }
        }

        [Import]
        public ComponentDomainsProvider ComponentDomainsProvider
        {
            get { return _componentDomainsProvider; }
            private set { _componentDomainsProvider = value; }
        }
    }
}
