/*
 * Defines console commands that create, list, delete and apply global tags, plus a lock-guarded
 * participant-to-authority affinity map and two abstract domain bases with fixed answers. Each
 * command class is exported to MEF as a TaggingCommand and gets its registries by constructor
 * import. Its Cmd property builds a command whose delegate reads the user arguments, validates
 * them, calls a registry and prints one outcome line per result. The affinity class puts
 * explicit-interface registration and removal under a write lock and lookups under a read lock,
 * and re-raises two inner-map events as its own.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using PRIRORA.SolraLor.Diagnostics.Tagging;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Tagging;

    /// <summary>
    /// CREATE command: checks the requested name, then asks the tag registry to register it,
    /// optionally as top-level.
    /// </summary>
    [Export(typeof(TaggingCommand))]
    internal sealed
      class MenuItemConverterServerLayout
      : TaggingCommand
    {
        /// <summary>
        /// MEF may call this private constructor because it is marked as the importing constructor,
        /// and it supplies the registry.
        /// </summary>
        [ImportingConstructor]
        private MenuItemConverterServerLayout(GlobalTagsRegistry tagManager) { this.tagManager = tagManager; }

        /// <summary>
        /// These keys link the argument declarations in Cmd to the lookups in ExecuteMethod, so
        /// renaming one side alone makes GetValueForArgument or ArgumentIsPresent miss the value.
        /// </summary>
        private
#pragma warning disable 169
          const string
#pragma warning restore 169
          tagNameCmdArgKey = "name",
          isTopLevelCmdArgKey = "topLevel";

        private readonly GlobalTagsRegistry tagManager;

        /// <summary>
        /// A new Cmd is built on every read. The name is mandatory, and the 't' switch sets the
        /// top-level flag.
        /// </summary>
        public override PRIRORA.CmdInterp.CmdBase
          Cmd
        { get { return
            new PRIRORA.CmdInterp.Cmd(
              "CREATE",
              "Creates a global tag.",
              new PRIRORA.CmdInterp.CmdArgsDelegate(ExecuteMethod),
              new PRIRORA.CmdInterp.MandatoryArgument(tagNameCmdArgKey, "Name of the tag."),
              new PRIRORA.CmdInterp.SwitchArgument('t', isTopLevelCmdArgKey, "Include to indicate that the tag should be top-level.")
            );
        } }

        private void // Create
          ExecuteMethod(PRIRORA.CmdInterp.UserArgumentValues input)
        {
            string tagName;
            // A false return ends the command silently, without a message.
            if (!input.GetValueForArgument(tagNameCmdArgKey, out tagName)) return;
            // Only letters, digits and whitespace pass, so "red team" is accepted and "red-team"
            // is rejected.
            if (!tagName.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c))) {
                Console.WriteLine("{0} is not a valid tag name.", tagName);
                return; }
            bool
              isTopLevel = input.ArgumentIsPresent(isTopLevelCmdArgKey);
            // The registry's null result is the only failure signal, and the printed message gives
            // no cause.
            GlobalTag resultantTag = tagManager.RegisterTag(tagName, isTopLevel);
            if (resultantTag == null) {
                Console.WriteLine("Failed to create new tag {0}.", tagName);
                return; }
            // Prints the tag object's string form rather than the raw name typed by the user.
            Console.WriteLine("Created {0}.", resultantTag);
        }
    }
}

namespace SolraLor
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Diagnostics.Tagging;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Tagging;
    using PRIRORA.CmdInterp;
    using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

    /// <summary>
    /// LIST command: takes no arguments and prints each tag the registry enumerates, one per line.
    /// An empty registry prints nothing.
    /// </summary>
    [Export(typeof(TaggingCommand))]
    internal sealed
      class OutlineTokenServerLayout
      : TaggingCommand
    {
        [ImportingConstructor]
        private OutlineTokenServerLayout(
          [Import]
        GlobalTagsRegistry tagManager)
        { this.tagManager = tagManager; }

        private readonly GlobalTagsRegistry tagManager;

        public override CmdBase
          Cmd
        { get { return
            new Cmd(
              "LIST",
              "Lists global tags.",
              new CmdDelegate(ExecuteMethod)
            );
        } }

        private void // List
          ExecuteMethod()
        {
            foreach (GlobalTag tag in tagManager.AllTags) {
                Console.WriteLine(tag);
            }
        }
    }




    /// <summary>
    /// DELETE command: applies the same name check as CREATE, then asks the registry to deregister
    /// the name.
    /// </summary>
    [Export(typeof(TaggingCommand))]
    internal sealed
      class ControlTokenServerLayout
      : TaggingCommand
    {
        [ImportingConstructor]
        private ControlTokenServerLayout(
          [Import]
        GlobalTagsRegistry tagManager)
        { this.tagManager = tagManager; }

        private
#pragma warning disable 169
          const string
#pragma warning restore 169
          tagNameCmdArgKey = "name";

        private readonly GlobalTagsRegistry tagManager;

        public override CmdBase
          Cmd
        { get { return
            new Cmd(
              "DELETE",
              "Deletes a global tag.",
              new CmdArgsDelegate(ExecuteMethod),
              new MandatoryArgument(tagNameCmdArgKey, "Name of the tag.")
            );
        } }

        private void // Remove
          ExecuteMethod(UserArgumentValues input)
        {
            string tagName;
            if (!input.GetValueForArgument(tagNameCmdArgKey, out tagName)) return;
            // Deletion accepts letters, digits and whitespace, as creation does. An empty name passes,
            // because All is true for an empty sequence.
            if (!tagName.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c))) {
                Console.WriteLine("{0} is not a valid tag name.", tagName);
                return; }
            // The registry's bool result is the only failure signal, so every refusal prints the
            // same message.
            if (!tagManager.DeregisterTag(tagName)) {
                Console.WriteLine("Failed to remove tag with name {0}.", tagName);
                return; }
            Console.WriteLine("Removed {0}.", tagName);
        }
    }



    /// <summary>
    /// TAG command: resolves comma-separated tag names and a domain-name expression, then adds the
    /// tags to, or removes them from, each distinct domain and prints one line per domain.
    /// </summary>
    [Export(typeof(TaggingCommand))]
    internal sealed
      class BuilderContextServerLayout
      : TaggingCommand
    {
        [ImportingConstructor]
        private BuilderContextServerLayout(
          [Import]
        GlobalTagsRegistry tagManager,
          [Import]
        DomainsManager domainMapper)
        {
            this.tagManager = tagManager;
            this.domainMapper = domainMapper;
        }

        private
#pragma warning disable 169
          const string
            tagNamesCmdArgKey = "tagNames",
            domainNamesCmdArgKey = "domainNames",
            doRemoveCmdArgKey = "remove";
#pragma warning restore 169

        private readonly GlobalTagsRegistry tagManager;
        private readonly DomainsManager domainMapper;

        public override CmdBase
          Cmd
        { get { return
            new Cmd(
              "TAG",
              "Tags one or more domains.",
              new CmdArgsDelegate(ExecuteMethod),
              new MandatoryArgument(tagNamesCmdArgKey, "Names of existing tags to be added to or removed from domains (comma separated)."),
              new MandatoryArgument(domainNamesCmdArgKey, "Full domain names of domains to be tagged/untagged."),
              new SwitchArgument('r', doRemoveCmdArgKey, "Indicates that the tags should be removed from the domains rather than be added to them.")
            );
        } }

        private void // Tag
          ExecuteMethod(UserArgumentValues input)
        {
            string tagNamesValue;
            if (!input.GetValueForArgument(tagNamesCmdArgKey, out tagNamesValue)) return;
            // The value is split on commas and each piece is trimmed, so "a, b ,c" gives "a", "b"
            // and "c". Each piece is then passed through GetTag, and LoadPage's result becomes the
            // tag array.
            ITag[] tags =
              Utils.ToolboxOptionsServerLayout.LoadPage(tagNamesValue.Split(',').Select(toTrim).Select(tagManager.GetTag)).ToArray<ITag>();

            // An empty tag array stops the command before the domain argument is even read.
            if (tags.Length == 0) {
                Console.WriteLine("No known global tags specified in {0}.", tagNamesValue);
                return; }

            string domainNamesValue;
            if (!input.GetValueForArgument(domainNamesCmdArgKey, out domainNamesValue)) return;
            // Distinct drops domains that are equal by Domain's own equality, so each one is
            // tagged only once.
            Domain[] domain = CommandOptionsServerLayout.SearchPartition(domainNamesValue, domainMapper, default(IoStyle)).Distinct().ToArray();

            if (domain.Length == 0) {
                Console.WriteLine("No valid domains specified in {0}.", domainNamesValue);
                return; }

            // Removal works from tag names while adding works from the tag objects, so both forms
            // are prepared before the switch is checked.
            string[] tagNames = tags.Select(toSerializeTags).ToArray();

            bool doRemove = input.ArgumentIsPresent(doRemoveCmdArgKey);
            // The cast on the first lambda gives the conditional expression a delegate type.
            // Without it, two lambdas have no common type.
            Func<Domain, bool> doTag =
              doRemove ? (Func<Domain, bool>) (d => d.RemoveTags(tagNames)) : (d => d.SetOrAddTags(tags));
            // ToDictionary runs doTag on every domain immediately while it builds the map. The
            // keys are the names from domainMapper.Lookup, and ToDictionary throws
            // ArgumentException if two domains yield the same key.
            var tagOper =
              domain.ToDictionary(keySelector: toDomainName, elementSelector: doTag);
            string
              outComeStem = (doRemove ? "Removed tags from " : "Added tags to "),
              failStem = (doRemove ? "Failed to remove tags from " : "Failed to add tags to ");
            // The print order follows dictionary enumeration, which is not guaranteed to match the
            // order of the input.
            foreach (var result in tagOper) {
                string tagStatus = result.Value ? outComeStem : failStem;
                Console.WriteLine(tagStatus + result.Key);
            }
        }

        private static string
          toTrim(string input)
        { return input.Trim(); }

        private static string
          toSerializeTags(ITag input)
        { return input.Name; }

        /// <summary>
        /// An instance method, because it needs domainMapper. ToDictionary calls it once per
        /// domain.
        /// </summary>
        private DomainName
          toDomainName(Domain input)
        { return domainMapper.Lookup(input.Address); }
    }
}

namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;

    /// <summary>
    /// Guards a ToolbarSiteServerLayout that pairs participant addresses with authorities using a
    /// caller-supplied ReaderWriterLockSlim, and forwards that map's events.
    /// </summary>
    internal sealed
      class ActivityStreamServerLayout
      : IRegistersAffinities
    {
        /// <summary>
        /// Builds a fresh inner map from the assignment table alone.
        /// </summary>
        public ActivityStreamServerLayout(
          DeploymentEventArgsServerLayout assignmentTable,
          ReaderWriterLockSlim addressMapLock)
          : this(new ToolbarSiteServerLayout(assignmentTable), addressMapLock) { }

        /// <summary>
        /// Builds the inner map from the assignment table plus the private inner map of the given
        /// instance.
        /// </summary>
        public ActivityStreamServerLayout(
          DeploymentEventArgsServerLayout assignmentTable,
          ReaderWriterLockSlim addressMapLock,
          ActivityStreamServerLayout authorityMap)
          : this(new ToolbarSiteServerLayout(assignmentTable, authorityMap.participantMap), addressMapLock) { }

        /// <summary>
        /// All constructors end here. Subscribing now means inner-map events are forwarded from the
        /// moment the object exists. Because the lock comes from the caller, any other code using
        /// the same lock is serialized with these calls.
        /// </summary>
        private ActivityStreamServerLayout(
          ToolbarSiteServerLayout participantMap,
          ReaderWriterLockSlim addressMapLock)
        {
            this.addressMapLock = addressMapLock;
            this.participantMap = participantMap;
            this.participantMap.firstName
              +=
              handleNodeResolution;
            this.participantMap.filterInitialized
              +=
              ServiceLocator;
        }



        /// <summary>
        /// Takes the write lock, then delegates to the internal Register. The finally block
        /// releases the lock even if the inner call throws.
        /// </summary>
        bool
          IRegistersAffinities
          .Register(
          Address participant,
          Address authority)
        {
            this.addressMapLock.EnterWriteLock();
            try {
                return Register(participant, authority);
            } finally {
                this.addressMapLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Takes no lock itself, so a direct caller of this overload must provide its own
        /// synchronization.
        /// </summary>
        internal
          bool
          Register(
          Address participant,
          Address authority)
        { return participantMap.GenerateDockingPane(participant, authority); }



        /// <summary>
        /// Same write-lock pattern as registration, wrapped around the internal Unregister.
        /// </summary>
        bool
          IRegistersAffinities
          .Deregister(
          Address participant)
        {
            this.addressMapLock.EnterWriteLock();
            try {
                return Unregister(participant);
            } finally {
                this.addressMapLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Like Register, this internal overload leaves locking to the caller.
        /// </summary>
        internal
          bool
          Unregister(
          Address participant)
        { return participantMap.CleanAddin(participant); }


        /// <summary>
        /// Under the read lock it tries ExitActivator, then SortReference. A result counts only if
        /// its Address differs from the queried address. For example, a lookup of X that first
        /// yields a domain at X falls through to SortReference, and if that also gives X or null,
        /// the method returns null.
        /// </summary>
        public
          Domain
          Lookup(Address address)
        {
            this.addressMapLock.EnterReadLock();
            try {

                Domain result = participantMap.ExitActivator(address);
                if (result != null && result.Address != address) return result;

                result = participantMap.SortReference(address);
                if (result != null && result.Address != address) return result;

                return null;
            } finally {
                this.addressMapLock.ExitReadLock();
            }
        }




        /// <summary>
        /// Raised with this instance as the sender whenever the inner map raises firstName.
        /// </summary>
        public event EventHandler<MappingEventArgs>
          RegisteredAffinity;

        private
          void
          handleParticipantMapResolution(MappingEventArgs e)
        {
            // Copying the event to a local before the null check means a handler removed on
            // another thread between the check and the call cannot cause a NullReferenceException.
            var handler = this.RegisteredAffinity;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Raised with this instance as the sender whenever the inner map raises filterInitialized.
        /// </summary>
        public event EventHandler<MappingEventArgs>
          DeregisteredAffinity;

        private
          void
          handleParticipantMapDeletion(MappingEventArgs e)
        {
            var handler = this.DeregisteredAffinity;
            if (handler != null) handler(this, e);
        }


        /// <summary>
        /// Bridges the inner map's firstName event to RegisteredAffinity, replacing the sender with
        /// this instance.
        /// </summary>
        private
          void
          handleNodeResolution(
          object sender,
          MappingEventArgs e)
        { handleParticipantMapResolution(e); }

        /// <summary>
        /// Bridges the inner map's filterInitialized event to DeregisteredAffinity.
        /// </summary>
        private
          void
          ServiceLocator(
          object sender,
          MappingEventArgs e)
        { handleParticipantMapDeletion(e); }


        private readonly ToolbarSiteServerLayout participantMap;
        private readonly ReaderWriterLockSlim addressMapLock;
    }
}

namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;


    /// <summary>
    /// Abstract IGetsDomains base whose Resolve always returns Address.FullyMasked and whose Lookup
    /// always returns DomainName.Blank, whatever the input. These are not virtual, so subclasses
    /// supply only Get.
    /// </summary>
    internal abstract
          class ClientInfoServerLayout
          : IGetsDomains
    {
        protected ClientInfoServerLayout() { }

        public Address // Resolve
          Resolve(
          DomainName domainName,
          IoStyle ioStyle)
        { return Address.FullyMasked; }

        public DomainName // Lookup
          Lookup(
          Address address,
          List<string> fields)
        { return DomainName.Blank; }

        public abstract Domain // Get
          Get(Address address);
    }
}

namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;


    internal abstract
      class GroupScopeServerLayout
      : IHasSubDomains, IGetsDomains
    {
        protected GroupScopeServerLayout() { }

        /// <summary>
        /// Because of yield break, this is an iterator that produces an empty sequence on every
        /// enumeration.
        /// </summary>
        public IEnumerable<Domain> // SubDomains
          SubDomains
        { get {
            yield break;
        } }

        public abstract PRIRORA.NetworkTypes.IODevice.Arrangement
          Arrangement { get; }

        public abstract Domain // Get
          Get(Address address);

        /// <summary>
        /// Callers that omit ioStyle get default(IoStyle). The optional value comes from the
        /// signature of the static type used at the call site.
        /// </summary>
        public abstract Address // Resolve
          Resolve(
          DomainName domainName,
          IoStyle ioStyle = default(IoStyle));

        public abstract DomainName // Lookup
          Lookup(
          Address address,
          List<string> fields);
    }
}
