/*
 * Export that gathers the five shared domain providers into one object; MEF fills each property by
 * import, and the private setters leave callers read-only access.
 */
using System.ComponentModel.Composition;


namespace SolraLor
{
    [Export]
    internal sealed class ProjectQueueRegistryTree
    {
        [Import]
        public OutlineSettingsRegistryTree HostDomainsProvider { get; private set; }

        [Import]
        public DeviceSettingsRegistryTree SubHostDomainsProvider { get; private set; }

        [Import]
        public FormProviderRegistryTree SlotDomainsProvider { get; private set; }

        [Import]
        public ServerConverterRegistryTree IoDomainsProvider { get; private set; }

        [Import]
        public XmlFileTableRegistryTree ComponentDomainsProvider { get; private set; }
    }
}
