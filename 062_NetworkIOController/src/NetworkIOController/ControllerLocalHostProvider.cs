/*
 * Supplies the controller's identity as the local host. One Host and one GroupingID are created in
 * the constructor, and both properties return those same instances for the provider's lifetime.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;

namespace NetworkIOController
{
    public class ControllerLocalHostProvider : IProvidesLocalHost
    {
        private readonly Host _host;
        private readonly GroupingID _hostGrpId;

        public ControllerLocalHostProvider()
        {
            _hostGrpId = new GroupingID();
            // The host is named after Program.ApplicationName, with a fixed device ID and a
            // classification labelled as a network I/O controller.
            _host = new Host(Program.ApplicationName, new DeviceID("None"),new PRIRORA.NetworkTypes.IODevice.Classification("Network I/O Controller", false));
        }

        public Host LocalHost { get { return _host; } }

        public GroupingID HostGroupingId
        {
            get { return _hostGrpId; }
        }
    }
}
