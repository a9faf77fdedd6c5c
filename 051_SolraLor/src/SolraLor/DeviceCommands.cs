/*
 * Builds the console commands for two menus: a "Logicals" level that lists and destroys logical
 * devices, and a "Tagging" level whose delete command removes global tags. Each command class
 * keeps the registries passed to its constructor and exposes a property that builds a Cmd with its
 * arguments and its private OnCmd handler. When the command runs, OnCmd reads the parsed
 * arguments, queries or changes the shared registry and reports the outcome on the console. The
 * two menu classes create the command objects around the same registry instances and add each Cmd
 * to a CmdLevel root, which their Cmd property returns.
 */
using System;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// DESTROY command: finds a logical device by its display name and deregisters it by address.
    /// </summary>
    sealed class SelectionTree
    {
        private readonly LogicalDevicesRegistry _logicalDevicesRegistry;

        /// <summary>
        /// Argument key used both when declaring the argument and when reading its value, so the
        /// two uses must stay identical.
        /// </summary>
        private const string kName = "name";

        internal SelectionTree(LogicalDevicesRegistry logicalDevicesRegistry)
        {
            _logicalDevicesRegistry = logicalDevicesRegistry;
        }

        /// <summary>
        /// Builds a new Cmd on every get, bound to this instance's OnCmd and registry.
        /// </summary>
        public CmdBase GenerateDialog
        {
            get
            {
                return new Cmd("DESTROY", "Destroys a logical device identified by name", OnCmd,
                               new MandatoryArgument(kName, "Name of the logical device to be destroyed."));
            }
        }

        private void OnCmd(UserArgumentValues args)
        {
            var serializer = new ActivatorSerializer();
            // The name is written straight into the matcher's field through the out parameter; if
            // the argument is absent the handler returns without printing anything.
            if (!args.GetValueForArgument(kName, out serializer.name))
            {
                return;
            }

            // The match is case-sensitive, so "Pump" does not find "pump". If several devices
            // share a name, FirstOrDefault takes the first one in registry order and only that one
            // is destroyed.
            Slot ld = _logicalDevicesRegistry.AllLogicalDeviceDomains.FirstOrDefault(serializer.AttachCondition);
            if (ld == null)
            {
                Console.WriteLine("Failed to find logical device with name " + serializer.name + ".");
                return;
            }

            // Deregistration goes by Address, not name, so a device found here is removed even if
            // another device has the same name; a false return means the registry kept it.
            if (_logicalDevicesRegistry.DeregisterLogicalDevice(ld.Address))
            {
                Console.WriteLine("Destroyed logical device " + serializer.name + ".");
            }
            else
            {
                Console.WriteLine("Failed to destroy known logical device " + serializer.name + ".");
            }
        }
        /// <summary>
        /// Holds the requested name so that its AttachCondition method can be passed to
        /// FirstOrDefault as the match predicate.
        /// </summary>
        private sealed class ActivatorSerializer
        {
            public string name;

            internal bool AttachCondition(Slot test)
            {
                return test.Name == name;
            }
        }
    }

    /// <summary>
    /// DELETE command under Tagging: checks the tag name and removes the tag from the global
    /// registry.
    /// </summary>
    sealed class PackageTree
    {
        private readonly GlobalTagsRegistry _globalTagsRegistry;

        private const string kName = "name";

        internal PackageTree(GlobalTagsRegistry globalTagsRegistry)
        {
            _globalTagsRegistry = globalTagsRegistry;
        }

        public CmdBase GenerateDialog
        {
            get
            {
                return new Cmd("DELETE", "Deletes a global tag.", OnCmd,
                               new MandatoryArgument(kName, "Name of the tag."));
            }
        }

        private void OnCmd(UserArgumentValues args)
        {
            string name;
            if (!args.GetValueForArgument(kName, out name)) return;

            // Any character that is not a letter or digit rejects the name, so "my_tag" or "a b"
            // is refused before the registry is touched. An empty string passes, because All is
            // true when there are no characters.
            if (!name.All(char.IsLetterOrDigit))
            {
                Console.WriteLine("{0} is not a valid tag name.", name);
                return;
            }

            // A false result from DeregisterTag is the only failure signal here, and it is printed
            // as a failed removal.
            if (!_globalTagsRegistry.DeregisterTag(name))
            {
                Console.WriteLine("Failed to remove tag with name " + name + ".");
                return;
            }

            Console.WriteLine("Removed " + name + ".");
        }
    }

    /// <summary>
    /// Builds the "Tagging" command level, passing the same global tag registry to each of its four
    /// commands.
    /// </summary>
    internal class ReferenceList
    {
        private readonly CmdLevel _root =
            new CmdLevel("Tagging", "Interact with metadata tags.");
        /// <summary>
        /// The domains manager is used only by OutlineScope; every other command here receives only
        /// the tag registry.
        /// </summary>
        internal ReferenceList(GlobalTagsRegistry globalTagsRegistry, DomainsManager domainsManager)
        {
            var partitionLayout = new PartitionLayout(globalTagsRegistry);
            _root.AddCmd(partitionLayout.JoinEditor);

            var deleter = new PackageTree(globalTagsRegistry);
            _root.AddCmd(deleter.GenerateDialog);

            var windowEditor = new WindowEditor(globalTagsRegistry);
            _root.AddCmd(windowEditor.GenerateDialog);

            var outlineScope = new OutlineScope(globalTagsRegistry, domainsManager);
            _root.AddCmd(outlineScope.ExtractActivity);
        }
        /// <summary>
        /// Returns the same root level on every call, unlike the command properties, which build a
        /// new Cmd each time.
        /// </summary>
        internal CmdLevel Cmd
        {
            get { return _root; }
        }
    }

    /// <summary>
    /// LIST command: prints every logical device with its name, address and tags, optionally
    /// filtered by tag names.
    /// </summary>
    sealed class QueueDesigner
    {
        private readonly LogicalDevicesRegistry _logicalDevicesRegistry;
        private readonly GlobalTagsRegistry _globalTagsRegistry;

        private const string kTopLevelTags = "topLevelTags";

        internal QueueDesigner(LogicalDevicesRegistry logicalDevicesRegistry, GlobalTagsRegistry globalTagsRegistry)
        {
            _logicalDevicesRegistry = logicalDevicesRegistry;
            _globalTagsRegistry = globalTagsRegistry;
        }

        public CmdBase JoinEditor
        {
            get
            {
                return new Cmd("LIST", "Lists logical devices.", OnCmd,
                               new OptionalArgument(kTopLevelTags, "Any metadata tags by which to filter results (comma separated)."));
            }
        }

        private void OnCmd(UserArgumentValues args)
        {
            // Copied to an array so that the optional filter, the empty check and the print loop
            // all work on the same set.
            Slot[] logicalDevices = _logicalDevicesRegistry.AllLogicalDeviceDomains.ToArray();

            string topLevelTagString;
            if (args.GetValueForArgument(kTopLevelTags, out topLevelTagString))
            {
                // Example: "red, blue ,x" splits on commas and trims to "red", "blue", "x". Each
                // piece is looked up in the global registry and passed through WhereNotNull, and
                // the Name of each tag returned is used for the filter.
                var allTags = topLevelTagString.Split(',').Select(t => t.Trim()).Select(_globalTagsRegistry.GetTag).WhereNotNull().Select(tag => tag.Name).ToArray();
                // Keeps only the slots for which HasTags is true for the collected tag names.
                logicalDevices = logicalDevices.Where(slot => slot.HasTags(allTags)).ToArray();
            }

            // Reached both when no devices exist and when the tag filter removed them all.
            if (logicalDevices.Length == 0)
            {
                Console.WriteLine("No logical devices found.");
                return;
            }

            foreach (Slot slot in logicalDevices)
            {
                var tagListBuilder = new StringBuilder("Tags: ");

                if (slot.Tags.Any())
                {
                    // The flag puts the separator only between names, giving "Tags: a, b" rather
                    // than "Tags: , a, b".
                    bool first = true;
                    foreach (ITag tag in slot.Tags)
                    {
                        tagListBuilder.Append(first ? tag.Name : ", " + tag.Name);
                        first = false;
                    }
                }
                else
                {
                    // A slot without tags prints "Tags: None.".
                    tagListBuilder.Append("None.");
                }

                // Example output line: "pump" [address] Tags: a, b, with the name quoted and the
                // address in brackets.
                Console.WriteLine(String.Format("\"{0}\" [{1}] {2}", slot.Name, slot.Address, tagListBuilder.ToString()));
            }
        }
    }

    /// <summary>
    /// Builds the "Logicals" level with a create command, LIST and DESTROY, all working on the same
    /// logical device registry.
    /// </summary>
    internal class MenuItemSettings
    {
        private readonly CmdLevel _root =
            new CmdLevel("Logicals", "Interact with logical devices.");
        internal MenuItemSettings(LogicalDevicesRegistry logicalDevicesRegistry, DomainsManager domainsManager, GlobalTagsRegistry globalTagsRegistry)
        {
            var creator = new ComponentInvoker(logicalDevicesRegistry, domainsManager);
            _root.AddCmd(creator.DisableConnection);

            var lister = new QueueDesigner(logicalDevicesRegistry, globalTagsRegistry);
            _root.AddCmd(lister.JoinEditor);

            var destroyer = new SelectionTree(logicalDevicesRegistry);
            _root.AddCmd(destroyer.GenerateDialog);
        }
        internal CmdLevel Cmd
        {
            get { return _root; }
        }
    }
}
