/*
 * Registers a single online host named "Logicals" when constructed, then finds it again by name
 * through the shared DomainsManager. LogicalsHostAddress resolves the name on each read.
 * LogicalsHost also checks that the result is a host address holding a Host domain, and throws if
 * it is not.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.IODevice;

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable IntroduceOptionalParameters.Global
// ReSharper disable MemberCanBeProtected.Global
// ReSharper disable UnusedParameter.Local

#nullable enable

namespace SolraLor
{
    // ReSharper disable once InconsistentNaming
    internal sealed class LogicalsHostProvider : DomainFactoryBase,
        IProvidesLogicalsHost
    {
        private const string LogicalsName = "Logicals";

        #region Construction

        // ReSharper disable once InconsistentNaming
        internal LogicalsHostProvider() => RegisterLogicalsHost();

        #endregion

        #region IProvidesLogicalsHost Members

        /// <summary>
        /// Resolved on each access rather than cached, so it follows whatever the manager currently
        /// holds under that name.
        /// </summary>
        public Address LogicalsHostAddress => DomainManager.Resolve(new DomainName(LogicalsName));

        public Host LogicalsHost
        {
            get
            {
                var address = LogicalsHostAddress;

                // Both conditions must hold; a name that resolves to a non-host address or to a
                // domain of another type is reported as a registration error.
                if (address.IsHostID && DomainManager.GetDomain(address) is Host host)
                {
                    return host;
                }

                throw new System.InvalidOperationException(
                    "Logicals Host is not properly registered");
            }
        }

        #endregion

        private void RegisterLogicalsHost()
        {
            var deviceId = new DeviceID(LogicalsName);
            var classification = new Classification(LogicalsName, false);

            var logicalsHost = new Host(LogicalsName, deviceId, classification) {NetStatus = NetworkStatus.Online};

            // Construction throws when the manager refuses the host, so no provider exists without
            // its host registered.
            if (!DomainManager.RegisterDomain(logicalsHost))
            {
                throw new System.InvalidOperationException(
                    "Logicals host domain could not be registered");
            }
        }
    }
}
