/*
 * Process-wide singleton that forwards sub-domain queries to a single registered
 * ISpecifiesSnapshotLoadOfLocalHost implementation. Lazy<T> builds the instance on first access to
 * Instance.
 */
using System;
using System.Collections.Generic;

using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Snapshotting {
    public class SnapshotLoadOfLocalHostSpecifier : ISpecifiesSnapshotLoadOfLocalHost {
        private ISpecifiesSnapshotLoadOfLocalHost registeredSpecifier;

        private SnapshotLoadOfLocalHostSpecifier() { }

        private static readonly Lazy<SnapshotLoadOfLocalHostSpecifier> lazyInstance =
            new Lazy<SnapshotLoadOfLocalHostSpecifier>(() => new SnapshotLoadOfLocalHostSpecifier());

        public static SnapshotLoadOfLocalHostSpecifier Instance => lazyInstance.Value;

        public void RegisterSpecifier(ISpecifiesSnapshotLoadOfLocalHost specifier) {
            // Registration is one-time: a second call trips this assertion.
            PriroraAssert.Assert(registeredSpecifier == null, "Provider already set.");
            registeredSpecifier = specifier;
        }

        public HashSet<Domain> GetSubDomainsToLoadFromSnapshot(Host hostLoadedFromSnapshot) {
            // With no specifier registered, this returns null rather than an empty set, so callers
            // must handle null.
            return registeredSpecifier?.GetSubDomainsToLoadFromSnapshot(hostLoadedFromSnapshot);
        }
    }
}
