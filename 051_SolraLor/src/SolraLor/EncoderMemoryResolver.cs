namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Hosts;
    using PRIRORA.SolraLor.Permissions;
    using PRIRORA.SolraLor.Tagging;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Connections;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Shared policy gives one instance per MEF container; the imported properties stay null until
    /// composition sets them.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class PageTreeMemoryResolver
    {
        [Import]
        public TextFileInvokerMemoryResolver NetTableProvider { get; private set; }

        [Import]
        public DomainsManager DomainsManager { get; private set; }

        [Import]
        public HostsManager HostsManager { get; private set; }

        [Import]
        public ConnectionsManager ConnectionsManager { get; private set; }

        [Import]
        public PermissionsManager PermissionsManager { get; private set; }

        [Import]
        public GlobalTagsRegistry GlobalTagsRegistry { get; private set; }
    }

    internal sealed class AssistantMemoryResolver : DisposableObject
    {
        private NetTable _networkTable;
        private PageCollectionMemoryResolver _domainInvoker;
        private HashSet<Domain> _newResultDomains = new HashSet<Domain>();

        public AssistantMemoryResolver(NetTable networkTable, PageCollectionMemoryResolver domainInvoker)
        {
            _networkTable = networkTable;
            _domainInvoker = domainInvoker;
        }

        /// <summary>
        /// this function clean up the invalid domain alias
        /// </summary>
        public void CleanPackageAndJoinDirectory()
        {
            // find out all the invalid alias domain, and clean it up.
            foreach (var domain in _networkTable.QuoteDriveAndJoinDirectory)
            {
                ResolveAlias(domain);
            }

            // Must run after every domain has gone through ResolveAlias, because it relies on
            // _newResultDomains being complete; run earlier, it would clear AliasedBy on domains
            // that are resolved later in the loop.
            ClearDanglingAliases();
        }

        private void ResolveAlias(Domain domain)
        {
            var alias = domain.Aliasing;
            // Domains without an alias are skipped and never added to _newResultDomains.
            if (alias == Domain.NoAlias)
            {
                return;
            }

            bool isAlreadyVisited;
            var realDomain = _domainInvoker.ShowActionAndJoinDirectory(alias, out isAlreadyVisited);

            // the alias is a non-existing domain.
            if (realDomain == null)
            {
                // An alias whose target cannot be found is dropped entirely, and nothing is
                // recorded in _newResultDomains.
                ClearAlias(domain);

                return;
            }

            // if the alias domain has been visited, means we have a A->B, C->B, so the C alias need to be cleared.
            // otherwise just add the domain to the NetworkTable.
            if (isAlreadyVisited)
            {
                // This rewrites the target's configuration, not that of domain, passing
                // domain.Address in the second slot and NoAlias in the third.
                realDomain.UpdateAliasingConfiguration(new AliasingConfiguration(realDomain.Address, domain.Address, Domain.NoAlias));
            }
            else
            {
                domain.RebuildAddinAndJoinDirectory(realDomain, true);
            }

            // Both branches record the resolved target so the dangling pass leaves its AliasedBy
            // untouched.
            _newResultDomains.Add(realDomain);
        }

        private static void ClearAlias(Domain domain)
        {
            domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, Domain.NoAlias, Domain.NoAlias));
        }

        private void ClearDanglingAliases()
        {
            // check whether there is any dangling alias domain, if it's, clear the alias.
            foreach (var domain in _networkTable.QuoteDriveAndJoinDirectory.Where(_ => _.AliasedBy != Domain.NoAlias).Where(IsNotNewResultDomain))
            {
                // Only domains that still carry an AliasedBy value and were not recorded as a
                // resolved target reach this point; both aliasing fields are reset.
                domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, Domain.NoAlias, Domain.NoAlias));
            }
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // Base disposal sits in finally, so it runs even if clearing throws.
                if (canDisposeManagedResources)
                {
                    _newResultDomains.Clear();

                    _domainInvoker = null;
                    _networkTable = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        private bool IsNotNewResultDomain(Domain domain)
        {
            return !_newResultDomains.Contains(domain);
        }
    }

    /// <summary>
    /// Placeholder of the static object, it is used for the serialization and deserialization.
    /// Do not use this class and never inherits it
    /// </summary>
    internal abstract class MenuFactoryMemoryResolver : IGeneratesIntUids
    {
        /// <summary>
        /// What we want to do here is to FORBID the invokation of this method.
        /// 
        /// However, C# does not support abstract interface, so we cannot mark this function as virtual
        /// and then throw an exception within it 
        /// </summary>
        /// <param name="hashset">the hashset that we do not care about</param>
        /// <returns>never return as we will throw NotSupportedException</returns>
        int IGeneratesIntUids.GenerateNext(HashSet<int> hashset)
        {
            // Always throws, so any call through IGeneratesIntUids fails.
            throw new NotSupportedException();
        }
    }

    internal abstract class DriveTreeMemoryResolver : IHasMutableData
    {
        public abstract bool DataChanged { get; }

        public abstract void ResetDataChanged();
    }

    internal abstract class BuilderCollectionMemoryResolver : INameable
    {
        public abstract event EventHandler<NameChangedEventArgs> NameChanged;

        /// <summary>
        /// what we want to do here is to FORBID the invokation of this method.
        /// 
        /// However, C# does not support abstract interface field/property accessor, so we cannot mark this function as virtual
        /// and then throw an exception within it 
        /// </summary>
        /// <remarks>
        /// we only allow the inherited class to define the behaviour of the __set operation.
        /// </remarks>
        public string Name
        {
            get
            {
                // The getter always returns an empty string, and the setter discards its value.
                return string.Empty;
            }
            set
            {
            }
        }
    }
}
