/*
 * Finds and creates sub-host domains beneath the Logicals host, one for each owning host ID. A
 * sub-host's address is the Logicals host ID with the owner's host ID value as its sub-host part,
 * so one owner maps to one address. GetSubHost returns an existing entry, creates one on request,
 * or returns null.
 */
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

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
    internal sealed class LogicalsSubHostProvider : DomainFactoryBase
    {
        #region Private fields

        private readonly LogicalsHostProvider logicalsHostProvider;

        #endregion

        #region Construction

        // ReSharper disable once InconsistentNaming
        internal LogicalsSubHostProvider(LogicalsHostProvider hostProvider) => logicalsHostProvider = hostProvider;

        #endregion

        #region Public methods

        // ReSharper disable once InconsistentNaming
        public SubHost[] SubHosts => DomainManager
            .GetSubDomains(logicalsHostProvider.LogicalsHostAddress).Cast<SubHost>().ToArray();

        /// <summary>
        /// Example: if the Logicals host ID is H and hostId.Value is 7, the result is the address
        /// made from H and sub-host 7.
        /// </summary>
        public Address GetSubHostAddress(HostID hostId) =>
            new Address(logicalsHostProvider.LogicalsHostAddress.HostID, hostId.Value);

        public SubHost GetSubHost(HostID hostId, bool create = false)
        {
            var subHostIocAddress = GetSubHostAddress(hostId);

            if (DomainManager.GetDomain(subHostIocAddress) is SubHost subHost)
            {
                return subHost;
            }

            // Without create, a missing sub-host yields null; with it, a new one is registered and
            // returned.
            return create ? RegisterSubHost(hostId) : null;
        }

        /// <summary>Registers a new subhost with the IOC</summary>
        private SubHost
            RegisterSubHost(HostID hostId)
        {
            // The index is read back from the computed address, so the new sub-host sits exactly
            // where GetSubHost will look for it.
            var subHostIndex = GetSubHostAddress(hostId).SubHost;
            var name = hostId.ToString();

            SubHost subHost =
                new SubHost(logicalsHostProvider.LogicalsHost, subHostIndex, name);

            // A refused registration throws rather than returning a sub-host that the manager does
            // not hold.
            if (!DomainManager.RegisterDomain(subHost))
            {
                throw new System.InvalidOperationException();
            }

            return subHost;
        }

        #endregion
    }
}
