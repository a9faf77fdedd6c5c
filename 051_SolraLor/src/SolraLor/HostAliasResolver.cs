/*
 * Resolves a host ID through an alias table to the host that really owns it, then looks up the
 * matching domain in a DomainsManager. FindDomain returns null for a host not in the table and
 * looks up the address unchanged when the host maps to itself. Otherwise it rewrites the address
 * onto the real host before the lookup. Disposing empties the alias table and drops the manager.
 */
using System.Collections.Generic;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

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
    internal sealed class HostAliasResolver : DisposableObject
    {
        #region Private fields

        /// <summary>
        /// Maps each alias host ID to its real host ID; an entry that maps a host to itself marks a
        /// real host.
        /// </summary>
        private Dictionary<HostID, HostID> hostAliases;
        private DomainsManager domainsManager;

        #endregion

        #region Construction

        // ReSharper disable once InconsistentNaming
        public HostAliasResolver(
            System.Collections.Generic.Dictionary<HostID, HostID> hostAliases,
            DomainsManager domainsManager)
        {
            this.hostAliases = hostAliases;
            this.domainsManager = domainsManager;
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Builds an address from the host alone and combines it with the original address through
        /// SuperimposeOn, giving the lookup address on the real host.
        /// </summary>
        private static Address
            MapToHost(Address address, HostID host) =>
            new Address(host).SuperimposeOn(address);

        #endregion
        #region Public methods

        // ReSharper disable once InconsistentNaming
        public Domain FindDomain(Address address,
            out bool isRealHost)
        {
            // isRealHost becomes true only when the table maps the host to itself; an unlisted
            // host or an alias leaves it false.
            isRealHost = false;

            if (!hostAliases.TryGetValue(address.HostID,
                out var realHost))
            {
                return null;
            }

            if (realHost == address.HostID)
            {
                isRealHost = true;
                return domainsManager.GetDomain(address);
            }

            return domainsManager.GetDomain(
                MapToHost(address, realHost));
        }

        #endregion
        #region Disposable Members

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // The table is the caller's dictionary, stored by reference, so clearing it
                    // also empties it for every other holder.
                    this.hostAliases.Clear();
                    this.domainsManager = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        #endregion
    }
}
