/*
 * Holds the objects shared by code working with one Dante network: a device registry site and a
 * trace source, both fixed at construction, plus a ConMon client and a per-network table of
 * integer OS interface indices. The latter two are plain settable properties that stay unset until
 * a caller assigns them, so readers must allow for null.
 */
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
namespace DanteDotNet {
    internal sealed class DanteNetworkContext {
        private readonly RegistrySite devices;
        private Client conMonClient;
        private readonly System.Diagnostics.TraceSource traceSource;
        private PerNetworkResources<int> osInterfaceIndices;
        public DanteNetworkContext(RegistrySite devices, System.Diagnostics.TraceSource traceSource) {
            this.devices = devices;
            this.traceSource = traceSource;
        }
        public RegistrySite Devices {
            get {
                return devices;
            }
        }
        public Client ConMonClient {
            get {
                return conMonClient;
            } set {
                conMonClient = value;
            }
        }
        public System.Diagnostics.TraceSource TraceSource {
            get {
                return traceSource;
            }
        }
        public PerNetworkResources<int> OsInterfaceIndices {
            get {
                return osInterfaceIndices;
            }
            set {
                osInterfaceIndices = value;
            }
        }
    }
}
