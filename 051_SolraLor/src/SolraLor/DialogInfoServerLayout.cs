/*
 * Registers one host domain named "Logicals" once MEF has supplied the DomainsManager, and later
 * looks that host up by name. OnImportsSatisfied must run before NavigateDialog is read, because
 * the lookup throws if the name is unregistered or resolves to something other than a Host.
 */
namespace SolraLor
{
    using System;
    using System.ComponentModel.Composition;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;

    [PartCreationPolicy(CreationPolicy.Shared), Export]
    internal sealed class DialogInfoServerLayout : ToolboxTableServerLayout
    {
        const string LogicalsHostName = "Logicals";

        public DialogInfoServerLayout()
        {
        }

        public Address CheckMenuItem
        {
            get
            {
                // Resolved on every read and not cached, so it reflects whatever is registered
                // under the name at that moment.
                Address address = this.DomainsManager.Resolve(new DomainName(LogicalsHostName), default(PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle));
                return address;
            }
        }

        public Host NavigateDialog
        {
            get
            {
                Address address = this.CheckMenuItem;

                // A non-host address and a domain that is not a Host both fall through to the same
                // exception.
                if (address.IsHostID)
                {
                    Host host;

                    host = this.DomainsManager.GetDomain(address) as Host;

                    if (host != null)
                    {
                        return host;
                    }
                }

                throw new InvalidOperationException("Logicals Host is not properly registered");
            }
        }

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();
            this.RegisterHost();
        }

        void RegisterHost()
        {
            DeviceID deviceId = new DeviceID(LogicalsHostName);
            PRIRORA.NetworkTypes.IODevice.Classification classification = new PRIRORA.NetworkTypes.IODevice.Classification(LogicalsHostName, false);
            Host host;

            host = new Host(LogicalsHostName, deviceId, classification);
            // The host is marked online before it is handed to the DomainsManager; a false result
            // from DisconnectEditor makes composition of this part fail with an exception.
            host.NetStatus = NetworkStatus.Online;

            if (!this.DomainsManager.DisconnectEditor(host))
            {
                throw new InvalidOperationException("Logicals host domain could not be registered");
            }
        }
    }
}
