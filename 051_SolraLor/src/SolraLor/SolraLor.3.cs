/*
 * Provides console commands for managing global tags and helper types for looking up domains. Four
 * MEF-exported TaggingCommand classes each build a Cmd (CREATE, LIST, DELETE, TAG). Each handler
 * reads the parsed arguments, checks them, calls GlobalTagsRegistry or DomainsManager and prints
 * the outcome to the console. Those services come in through importing constructors.
 * PageConverterRegistryTree wraps register, deregister and lookup calls on an adapter in a
 * ReaderWriterLockSlim passed to its constructor, and re-raises the adapter's two events as its
 * own. Two abstract bases give IGetsDomains implementers fixed fallback answers and an empty
 * sub-domain list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Threading;

using Utils;
using PRIRORA.NetworkTypes;
using PRIRORA.CmdInterp;
using TaggingCommand = PRIRORA.SolraLor.Diagnostics.Tagging.TaggingCommand;
using GlobalTag = PRIRORA.SolraLor.Tagging.GlobalTag;
using GlobalTagsRegistry = PRIRORA.SolraLor.Tagging.GlobalTagsRegistry;
using ITag = PRIRORA.SolraLor.Tagging.ITag;
using Domain = PRIRORA.SolraLor.Domains.Domain;
using DomainsManager = PRIRORA.SolraLor.Domains.DomainsManager;
using MappingEventArgs = PRIRORA.SolraLor.Domains.MappingEventArgs;
using IGetsDomains = PRIRORA.SolraLor.Domains.IGetsDomains;
using IHasSubDomains = PRIRORA.SolraLor.Domains.IHasSubDomains;
using IRegistersAffinities = PRIRORA.SolraLor.Domains.IRegistersAffinities;
using Address = PRIRORA.SolraLor.Address;
using DomainName = PRIRORA.SolraLor.DomainName;

namespace SolraLor
{
    [Export(typeof(TaggingCommand))]
    sealed class IconEventArgsRegistryTree : TaggingCommand
    {
        const string NameOption = "name";
        const string TopLevelOption = "topLevel";

        readonly GlobalTagsRegistry reg;

        [ImportingConstructor]
        private IconEventArgsRegistryTree(GlobalTagsRegistry reg)
        {
            // The registry is shared by the whole composition, so tags created here are the ones
            // that LIST, DELETE and TAG later see.
            this.reg = reg;
        }

        public override CmdBase Cmd
        {
            get
            {
                // A new Cmd is built on every get. Its name, help text and argument set are what
                // the command interpreter exposes, and the option constants tie the declared
                // arguments to the lookups in the handler.
                return new Cmd(
                    "CREATE",
                    "Creates a global tag.",
                    DisconnectDialog,
                    new Argument[] {
                      new MandatoryArgument(
                          NameOption,
                          "Name of the tag."),

                      new SwitchArgument('t', TopLevelOption, "Include to indicate that the tag should be top-level."),
                    }
                );
            }
        }

        private void DisconnectDialog(UserArgumentValues input)
        {
            string name;
            // If the mandatory name cannot be read, the handler returns without printing anything
            // of its own.
            if (!input.GetValueForArgument(NameOption, out name))
            {
                return;
            }

            // The name is turned into one bool per character and every bool must be true. "my
            // tag1" passes, while "a-b" is rejected because '-' is neither a letter, a digit nor
            // whitespace.
            if (!name.Select(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)).All(b => b))
            {
                Console.WriteLine("{0} is not a valid tag name.", name);
                return;
            }

            // The switch only has to be present; it carries no value.
            bool topLevel = input.ArgumentIsPresent(TopLevelOption);
            // A null result from RegisterTag is the only failure signal checked here.
            GlobalTag tag = reg.RegisterTag(name, topLevel);
            if (tag == null)
            {
                Console.WriteLine("Failed to create new tag {0}.", name);
                return;
            }

            // The created tag is printed through its own string form, not the name that was typed.
            Console.WriteLine("Created {0}.", tag);
        }
    }


    [Export(typeof(TaggingCommand))]
    sealed class ConnectionTokenRegistryTree : TaggingCommand
    {
        readonly GlobalTagsRegistry reg;

        [ImportingConstructor]
        private ConnectionTokenRegistryTree([Import] GlobalTagsRegistry reg)
        {
            this.reg = reg;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "LIST",
                    "Lists global tags.",
                    new CmdDelegate(DisconnectDialog)
                );
            }
        }

        private void DisconnectDialog()
        {
            // With no tags the loop prints nothing and no "empty" message appears.
            GlobalTag[] tags = reg.AllTags;
            foreach (var tag in tags)
            {
                Console.WriteLine(tag);
            }
        }
    }

    [Export(typeof(TaggingCommand))]
    sealed class ResourceOptionsRegistryTree : TaggingCommand
    {
        const string NameOption = "name";

        readonly GlobalTagsRegistry reg;

        [ImportingConstructor]
        private ResourceOptionsRegistryTree([Import] GlobalTagsRegistry reg)
        {
            this.reg = reg;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "DELETE",
                    "Deletes a global tag.",
                    DisconnectDialog,
                    new Argument[] {
                      new MandatoryArgument(
                          NameOption,
                          "Name of the tag."),
                    }
                );
            }
        }

        private void DisconnectDialog(UserArgumentValues input)
        {
            string name;
            if (!input.GetValueForArgument(NameOption, out name))
            {
                return;
            }

            // Letters, digits and whitespace pass here, as in CREATE. An empty name passes.
            if (!name.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
            {
                Console.WriteLine("{0} is not a valid tag name.", name);
                return;
            }

            // DeregisterTag reports failure with false, for example when no tag has that name, and
            // the command then stops with a message.
            if (!reg.DeregisterTag(name))
            {
                Console.WriteLine("Failed to remove tag with name {0}.", name);
                return;
            }

            Console.WriteLine("Removed {0}.", name);
        }
    }

    [Export(typeof(TaggingCommand))]
    sealed class ContextQueueRegistryTree : TaggingCommand
    {
        const string TagNamesOption = "tagNames";
        const string DomainNamesOption = "domainNames";
        const string RemoveOption = "remove";

        readonly GlobalTagsRegistry reg;
        readonly DomainsManager domMan;

        [ImportingConstructor]
        private ContextQueueRegistryTree([Import] GlobalTagsRegistry reg, [Import] DomainsManager domMan)
        {
            this.reg = reg;
            this.domMan = domMan;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "TAG",
                    "Tags one or more domains.",
                    DisconnectDialog,
                    new Argument[] {
                      new MandatoryArgument(
                          TagNamesOption,
                          "Names of existing tags to be added to or removed from domains (comma separated)."),

                      new MandatoryArgument(
                          DomainNamesOption,
                          "Full domain names of domains to be tagged/untagged."),

                      new SwitchArgument('r', RemoveOption, "Indicates that the tags should be removed from the domains rather than be added to them."),
                    }
                );
            }
        }

        private void DisconnectDialog(UserArgumentValues input)
        {
            string tagNames;
            if (!input.GetValueForArgument(TagNamesOption, out tagNames))
            {
                return;
            }

            // The list is split on commas and each piece is trimmed before GetTag, so "a, b" looks
            // up "a" and "b". The lookups pass through TestStream before being collected into an
            // array.
            ITag[] tags = ProcessEventArgsStubLoader.TestStream(tagNames.Split(',')
                .Select(s => s.Trim())
                .Select(reg.GetTag))
                .ToArray();

            // Domain names are read only after at least one tag is known, so a bad tag list ends
            // the command before any domain is resolved.
            if (tags.Length == 0)
            {
                Console.WriteLine("No known global tags specified in {0}.", tagNames);
                return;
            }

            string domainNames;
            if (!input.GetValueForArgument(DomainNamesOption, out domainNames))
            {
                return;
            }

            // Names are resolved with the default IoStyle, and Distinct drops entries equal under
            // Domain's equality so each domain is changed once.
            Domain[] doms = MenuTableRegistryTree.DetachBookmark(domainNames, domMan, default(RoutingAssignerArgs.IoStyle)).Distinct().ToArray();
            if (doms.Length == 0)
            {
                Console.WriteLine("No valid domains specified in {0}.", domainNames);
                return;
            }

            bool remove = input.ArgumentIsPresent(RemoveOption);

            // Removal works by tag name, while adding passes the ITag objects themselves, so both
            // forms are prepared from the same array.
            string[] namesOfTagsToWorkWith = tags.Select(t => t.Name).ToArray();

            // The operation is chosen once from the switch and then applied unchanged to every
            // domain.
            Func<Domain, bool> operation = remove ? (Func<Domain, bool>)(d => d.RemoveTags(namesOfTagsToWorkWith)) : d => d.SetOrAddTags(tags);

            // ToDictionary runs the operation as its value selector, so the domains are modified
            // while the dictionary is being built. Two domains whose addresses map to the same
            // DomainName would make ToDictionary throw an ArgumentException partway through.
            Dictionary<DomainName, bool> domResults = doms.ToDictionary(d => domMan.Lookup(d.Address), operation);

            string positiveMessage = remove ? "Removed tags from " : "Added tags to ";
            string negativeMessage = remove ? "Failed to remove tags from " : "Failed to add tags to ";

            foreach (KeyValuePair<DomainName, bool> pair in domResults)
            {
                // Each domain gets its own line, so a partial failure shows exactly which domains
                // did or did not change.
                string message = pair.Value ? positiveMessage : negativeMessage;
                Console.WriteLine( message + pair.Key);
            }
        }
    }

    /// <summary>
    /// Puts the lock passed in around an adapter over a ServerSerializerRegistryTree and forwards
    /// the adapter's mapping events to its own subscribers.
    /// </summary>
    sealed class PageConverterRegistryTree : IRegistersAffinities
    {
        private readonly DockingPaneDictionaryRegistryTree mapperAdapter;
        private readonly ReaderWriterLockSlim padLock;

        public PageConverterRegistryTree(ServerSerializerRegistryTree ipAddressDicetionary, ReaderWriterLockSlim padLock)
            : this(new DockingPaneDictionaryRegistryTree(ipAddressDicetionary), padLock)
        { }

        /// <summary>
        /// The new adapter is chained to the parent's adapter, so parent must not be null.
        /// </summary>
        public PageConverterRegistryTree(ServerSerializerRegistryTree ipAddressDicetionary, ReaderWriterLockSlim padLock, PageConverterRegistryTree parent)
            : this(new DockingPaneDictionaryRegistryTree(ipAddressDicetionary, parent.mapperAdapter), padLock)
        { }

        /// <summary>
        /// The lock is passed in rather than created, so several instances can share one lock. The
        /// two subscriptions forward the adapter's events to RegisteredAffinity and
        /// DeregisteredAffinity.
        /// </summary>
        private PageConverterRegistryTree(DockingPaneDictionaryRegistryTree mapperAdapter, ReaderWriterLockSlim padLock)
        {
            this.padLock = padLock;
            this.mapperAdapter = mapperAdapter;
            this.mapperAdapter.userDataID += DisconnectDialog;
            this.mapperAdapter.categoryID += SortForm;
        }

        #region IRegistersAffinities
        /// <summary>
        /// The interface entry point takes the write lock and releases it in finally, even if the
        /// adapter throws.
        /// </summary>
        bool IRegistersAffinities.Register(Address domain, Address ip)
        {
            padLock.EnterWriteLock();
            try
            {
                return Register(domain, ip);
            }
            finally
            {
                padLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The internal overload takes no lock, so callers using it directly must hold padLock's
        /// write lock themselves.
        /// </summary>
        internal bool Register(Address domain, Address ip) => mapperAdapter.DisconnectDialog(domain, ip);

        bool IRegistersAffinities.Deregister(Address domain)
        {
            padLock.EnterWriteLock();
            try
            {
                return Deregister(domain);
            }
            finally
            {
                padLock.ExitWriteLock();
            }
        }

        internal bool Deregister(Address domain) => mapperAdapter.RebuildImage(domain);

        /// <summary>
        /// Under the read lock, LoadWindow is tried first and QuoteSymbol second. A result is
        /// returned only if it is non-null and its Address differs from the queried one; otherwise
        /// null is returned.
        /// </summary>
        public Domain Lookup(Address address)
        {
            padLock.EnterReadLock();
            try
            {
                Domain fd = mapperAdapter.LoadWindow(address);
                if (fd != null && fd.Address != address)
                {
                    return fd;
                }

                fd = mapperAdapter.QuoteSymbol(address);
                if (fd != null && fd.Address != address)
                {
                    return fd;
                }

                return null;
            }
            finally
            {
                padLock.ExitReadLock();
            }
        }

        public event EventHandler<MappingEventArgs> RegisteredAffinity;

        private void NavigateSolution(MappingEventArgs e)
        {
            // Copying the delegate to a local means an unsubscribe on another thread between the
            // null check and the call cannot leave a null to invoke.
            EventHandler<MappingEventArgs> handler = RegisteredAffinity;
            handler?.Invoke(this, e);
        }

        public event EventHandler<MappingEventArgs> DeregisteredAffinity;

        private void SplitStore(MappingEventArgs e)
        {
            EventHandler<MappingEventArgs> handler = DeregisteredAffinity;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// These two handlers are what the constructor subscribes to the adapter's userDataID and
        /// categoryID events.
        /// </summary>
        private void DisconnectDialog(object sender, MappingEventArgs args) => NavigateSolution(args);
        private void SortForm(object sender, MappingEventArgs args) => SplitStore(args);
        #endregion
    }

    /// <summary>
    /// Subclasses supply only Get. Resolve always returns Address.FullyMasked and Lookup always
    /// returns DomainName.Blank, whatever arguments they receive.
    /// </summary>
    abstract class MemorySiteRegistryTree : IGetsDomains
    {
        public abstract Domain Get(Address address);

        protected MemorySiteRegistryTree() { }

        public Address Resolve(DomainName domainName, RoutingAssignerArgs.IoStyle ioStyle) => Address.FullyMasked;

        public DomainName Lookup(Address address, List<string> fields) => DomainName.Blank;
    }

    abstract class SymbolConverterRegistryTree : IHasSubDomains, IGetsDomains
    {
        public abstract IODevice.Arrangement ArrangementOfSubDomains { get; }

        public abstract Domain Get(Address address);

        /// <summary>
        /// This default value applies to calls made through this abstract type; a default declared
        /// on an override applies only when the call is made through the derived type.
        /// </summary>
        public abstract Address Resolve(DomainName domainName, RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle));

        public abstract DomainName Lookup(Address address, List<string> fields);

        protected SymbolConverterRegistryTree()
        {
        }

        /// <summary>
        /// The iterator ends at once, so every subclass reports no sub-domains unless it hides this
        /// member.
        /// </summary>
        public IEnumerable<Domain> SubDomains
        {
            get
            {
                yield break;
            }
        }
    }
}
