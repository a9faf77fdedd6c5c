/*
 * Registers a host domain named by HostName with the imported domains manager once MEF has
 * satisfied its imports, and later finds that host again by name. It is a shared part exported
 * both as itself and as IProvidesLogicalsHost, so every importer sees one instance and one
 * registration. LogicalsHost relies on that registration: it resolves the name to an address
 * through GenerateContext and fetches the domain there.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;
using NetIoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace SolraLor
{
    /// <summary>
    /// Provides logicals host domains and configurations
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (IProvidesLogicalsHost))]
    internal sealed class DriveTableConditionInfo
        : DeploymentServiceConditionInfo, IProvidesLogicalsHost
    {
        /// <summary>
        /// One string serves as domain name, device ID and classification, so the name lookup in
        /// GenerateContext finds the host RegisterLogicalsHost created.
        /// </summary>
        private const string HostName = "Logicals";

        /// <summary>
        /// Convenience constructor
        /// </summary>
        public DriveTableConditionInfo()
        {
        }

        public Address GenerateContext
        {
            get { return DomainsManager.Resolve(new DomainName(HostName), default(NetIoStyle)); }
        }

        /// <summary>
        /// Gets the host domain for logicals
        /// </summary>
        /// <exception cref="InvalidOperationException">When the logicals host domain has not been registered</exception>
        public Host LogicalsHost
        {
            get
            {
                Address logicalsHost = GenerateContext;
                // A non-host address, or a domain there that is not a Host, falls through to the
                // exception.
                if (logicalsHost.IsHostID)
                {
                    var host = DomainsManager.GetDomain(logicalsHost) as Host;
                    if (host != null)
                    {
                        return host;
                    }
                }
                throw new InvalidOperationException("Logicals Host is not properly registered");
            }
        }

        #region Overrides of DeploymentServiceConditionInfo

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();
            // Placed here because MEF sets the DomainsManager import before calling
            // OnImportsSatisfied; a failed registration throws out of this callback.
            RegisterLogicalsHost();
        }

        private void RegisterLogicalsHost()
        {
            var id = new DeviceID(HostName);
            var classification = new Classification(HostName, false);
            var host = new Host(HostName, id, classification) {NetStatus = NetworkStatus.Online};
            if (!DomainsManager.RegisterDomain(host))
            {
                throw new InvalidOperationException("Logicals host domain could not be registered");
            }
        }

        #endregion
    }
}
