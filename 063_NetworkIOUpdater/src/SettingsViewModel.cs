/*
 * Sits between MainViewModel and DanteDomainsViewModel: it creates the single domains child in its
 * constructor, registers it through AddChildren and exposes it through a read-only property.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;

namespace NetworkIOUpdater
{
    public class SettingsViewModel : ContainerViewModel
    {
        private readonly DanteDomainsViewModel danteDomains;

        public SettingsViewModel()
        {
            AddChildren(
                danteDomains = new DanteDomainsViewModel()
                );
        }

        public DanteDomainsViewModel DanteDomainsViewModel
        {
            get
            {
                return danteDomains;
            }
        }
    }
}
