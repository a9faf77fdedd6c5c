/*
 * Process-wide singleton that creates the adapter hardware object on the first DetectAdapters call
 * and forwards queries to it. EmbeddedHardware is used only when the process has embedded network
 * hardware and the platform is not Solsa. Otherwise it uses SolsaHardware, which ignores the
 * restorable ids. Later DetectAdapters calls do nothing.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.NetworkUtils
{
    public class NetworkAdapters : Singleton<NetworkAdapters>
    {
        private AdapterHardware m_hardware;

        /// <summary>
        /// Both properties dereference m_hardware, so they need DetectAdapters to have run first.
        /// </summary>
        public SolsaAdapterUtils SolsaAdapters => m_hardware.SolsaAdapters;
        public DetectionScope AdapterDetectionScope => m_hardware.AdapterDetectionScope;

        public AdapterConfig GetAdapterConfig(NetAdapterId id)
        {
            if (m_hardware == null)
                throw new System.InvalidOperationException("Cannot get adapter information before detection has started.");

            return m_hardware.GetAdapterConfig(id);
        }

        public void DetectAdapters(DetectionScope scope, ProductHardwarePlatform platform, IEnumerable<NetAdapterId> restorableAdapterIds = null)
        {
            if (m_hardware == null)
            {
                if (ProcessUtil.HasEmbeddedNetworkHardware)
                {
                    m_hardware = (platform != ProductHardwarePlatform.Solsa) ? new EmbeddedHardware(platform, restorableAdapterIds) : (AdapterHardware)new SolsaHardware();
                }
                else
                {
                    m_hardware = new SolsaHardware();
                }

                m_hardware.DetectAdapters(scope);
                new RootCmds();
            }
        }
    }
}
