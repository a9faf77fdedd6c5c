/*
 * Exported through MEF as a shared IEnvironment, so every importer gets one instance; its service
 * container holds the NetManager singleton, which is registered at construction.
 */
using PRIRORA.UtilsLib;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;

namespace NetworkIOController
{
    [System.ComponentModel.Composition.Export(typeof(IEnvironment))]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public class AspectCollection : IEnvironment
    {
        private readonly Container m_services = new Container();

        public AspectCollection()
        {
            m_services.Register(NetManager.Instance);
        }

        Container IEnvironment.Services => m_services;
    }
}
