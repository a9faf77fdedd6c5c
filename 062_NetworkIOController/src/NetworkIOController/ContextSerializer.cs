/*
 * Settings view model holding one FileToken child, added through AddChildren and exposed for
 * binding as DanteDomainsViewModel.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
namespace NetworkIOController
{
    internal class ContextSerializer : ContainerViewModel
    {
        private readonly FileToken m_danteDomainsViewModel;

        public ContextSerializer()
        {
            AddChildren(new ViewModel[]
            {
                m_danteDomainsViewModel = new FileToken()
            });
        }

        public FileToken DanteDomainsViewModel => m_danteDomainsViewModel;
    }
}
