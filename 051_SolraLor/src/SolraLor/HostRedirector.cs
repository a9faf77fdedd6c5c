/*
 * Resolves addresses to domains through a host redirection table. A host mapped to itself is
 * looked up unchanged, a host mapped to another host is looked up under that target, and an
 * unmapped host yields null. Disposal empties the table and drops the domains manager.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    [SuppressMessage("ReSharper", "StyleCop.SA1402")]
    [SuppressMessage("ReSharper", "StyleCop.SA1649")]
    internal sealed class HostRedirector : DisposableObject
    {
        private Dictionary<HostID, HostID> hostRedirections;

        private DomainsManager domainsManager;

        public HostRedirector([NotNull] Dictionary<HostID, HostID> hostRedirections, [NotNull] DomainsManager domainsManager)
        {
            this.hostRedirections = hostRedirections;
            this.domainsManager = domainsManager;
        }

        [NotNull]
        private static Address Redirect([NotNull] Address address, [NotNull] HostID hostId)
        {
            // An Address built from the target host is superimposed on the original address,
            // forming the address used for the redirected lookup.
            return new Address(hostId).SuperimposeOn(address);
        }

        [CanBeNull]
        public Domain GetDomain([NotNull] Address address, out bool isDirect)
        {
            // isDirect stays false on every path except the self-mapped one, including the
            // unmapped null return.
            isDirect = false;

            if (!this.hostRedirections.TryGetValue(address.HostID, out var targetHost))
            {
                return null;
            }

            // Example: with the table {A→A, B→C}, an address on A is looked up directly with
            // isDirect true, and an address on B is looked up under C. An address on any other
            // host returns null.
            if (targetHost == address.HostID)
            {
                isDirect = true;
                return this.domainsManager.GetDomain(address);
            }

            return this.domainsManager.GetDomain(Redirect(address, targetHost));
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            // Managed cleanup runs only when disposing explicitly, and the finally block makes
            // sure base disposal runs even if clearing throws. The table is the caller's
            // dictionary, held by reference, so clearing it empties it for the caller too.
            try
            {
                if (canDisposeManagedResources)
                {
                    this.hostRedirections.Clear();
                    this.domainsManager = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
