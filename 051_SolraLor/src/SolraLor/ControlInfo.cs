/*
 * Creates and registers a host domain named "Logicals" at construction, and finds it again later
 * by resolving that name to an address and fetching the domain stored there. Construction throws
 * if RegisterDomain reports failure.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    internal sealed class ControlInfo : DirectoryToken, IProvidesLogicalsHost
    {
        private const string LogicalsName = "Logicals";
        internal ControlInfo()
        {
            RegisterLogicalsHost();
        }
        public Address SelectAction => DeleteIcon.Resolve(new DomainName(LogicalsName), default(RoutingAssignerArgs.IoStyle));
        public Host LogicalsHost
        {
            get
            {
                var address = SelectAction;
                // Both checks must pass: the resolved address has to be a host ID, and the domain
                // at it has to be a Host; otherwise this throws instead of returning null.
                if (!address.IsHostID || !(DeleteIcon.GetDomain(address) is Host host))
                    throw new System.InvalidOperationException("Logicals Host is not properly registered");

                return host;
            }
        }
        private void RegisterLogicalsHost()
        {
            var deviceId = new DeviceID(LogicalsName);
            var classification = new IODevice.Classification(LogicalsName, false);
            var host = new Host(LogicalsName, deviceId, classification) {NetStatus = NetworkStatus.Online};

            if (DeleteIcon.RegisterDomain(host))
                return;

            throw new System.InvalidOperationException("Logicals host domain could not be registered");
        }

    }

}
