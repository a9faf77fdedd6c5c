/*
 * Holds one AdapterConfig per adapter id that the platform's detection object can find, and serves
 * as the base for platform-specific hardware classes. The constructor picks an AdapterDetection
 * implementation from the platform. It then subscribes the subclass's OnAdapterDetected to that
 * object's FinishedOnePartOk event and fills the config map from the object's detectable ids.
 * Subclasses implement DetectAdapters to start detection and OnAdapterDetected to apply reported
 * hardware data to the matching config. Config lookups and subclass handlers synchronise on
 * m_lock.
 */
using System.Collections.Generic;
using System.Diagnostics;
using NetworkUtils;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.NetworkUtils
{
    public abstract class AdapterHardware
    {
        /// <summary>
        /// Protected so subclasses can serialise their own event handlers with the same lock that
        /// guards config lookups.
        /// </summary>
        protected readonly object m_lock = new object();
        /// <summary>
        /// Filled only in the constructor, so looking up an id not returned by DetectableAdapterIds
        /// gives null.
        /// </summary>
        private readonly Dictionary<NetAdapterId, AdapterConfig> m_configMap = new Dictionary<NetAdapterId, AdapterConfig>();

        protected AdapterHardware(ProductHardwarePlatform platform, IEnumerable<NetAdapterId> restorableAdapterIds = null)
        {
            HardwarePlatform = platform;
            RestorableAdapterIds = restorableAdapterIds;
            // Must run first, because the subscription and CreateAdapters below both dereference
            // DetectionInfo, which this call assigns.
            SetDetectionStrategy();
            DetectionInfo.FinishedOnePartOk += OnAdapterDetected;
            CreateAdapters();
        }

        private static readonly SeverityTraceSource m_trace = new SeverityTraceSource("AdapterHardware", SourceLevels.Information);

        protected static SeverityTraceSource Trace
        {
            get { return m_trace; }
        }

        public DetectionScope AdapterDetectionScope { get; protected set; }
        public SolsaAdapterUtils SolsaAdapters { get; private set; }
        protected AdapterDetection DetectionInfo { get; private set; }
        protected ProductHardwarePlatform HardwarePlatform { get; private set; }
        protected IEnumerable<NetAdapterId> RestorableAdapterIds { get; private set; }

        public AdapterConfig GetAdapterConfig(NetAdapterId id)
        {
            lock (m_lock)
            {
                return m_configMap.ContainsKey(id) ? m_configMap[id] : null;
            }
        }

        protected IEnumerable<AdapterConfig> GetAllAdapters()
        {
            lock (m_lock)
            {
                return m_configMap.Values;
            }
        }

        public abstract void DetectAdapters(DetectionScope scope);

        private void CreateAdapters()
        {
            // Dictionary.Add throws ArgumentException if the detection object lists the same id
            // twice.
            foreach (NetAdapterId id in DetectionInfo.DetectableAdapterIds())
            {
                Trace.TraceEvent(TraceEventType.Verbose, 0, "CreateAdapters: creating adapter instance {0}", id);
                m_configMap.Add(id, new AdapterConfig(id));
            }
        }

        private void SetDetectionStrategy()
        {
            // True for either Gen III product file structure; it configures SolsaAdapterUtils
            // only, not the detection choice below.
            bool gen3DevelopmentProduct = SystemFilePaths.CurrentProductFileStructure == SystemFilePaths.ProductFileStructure.VciGenIII ||
                                             SystemFilePaths.CurrentProductFileStructure == SystemFilePaths.ProductFileStructure.PriroraGenIII;

            SolsaAdapters = new SolsaAdapterUtils(gen3DevelopmentProduct);

            if (HardwarePlatform == ProductHardwarePlatform.EmbeddedHasLegacyAdapter)
            {
                DetectionInfo = new ActionStream();
            }
            else if (HardwarePlatform == ProductHardwarePlatform.EmbeddedHasCopperLan)
            {
                DetectionInfo = new DatabaseInfo();
            }
            else if (HardwarePlatform == ProductHardwarePlatform.EmbeddedEtherCAT)
            {
                DetectionInfo = new AssemblyInvoker();
            }
            else if (HardwarePlatform == ProductHardwarePlatform.Solsa)
            {
                DetectionInfo = new SolsaAdapterDetection();
            }
            else
            {
                // Any other platform value is logged as an error but still gets a fallback
                // detector, so every branch here assigns DetectionInfo.
                Trace.TraceEvent(TraceEventType.Error, 0, "SetupDetectionForPlatform: unknown platform {0}", HardwarePlatform);
                DetectionInfo = new FallbackAdapterDetection();
            }
        }

        protected abstract void OnAdapterDetected(object o, NetAdapterHwDetectionDataEventArgs e);
    }
}
