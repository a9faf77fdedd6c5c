/*
 * Provides three console commands, CREATE, LIST and DELETE, that all work on one
 * GlobalTagsRegistry passed in at construction. Each class exposes a Command property that builds
 * a new Cmd on every read and binds the class's private Execute as its handler. CREATE and DELETE
 * check the name's characters before they touch the registry. Registry refusals (a null tag, a
 * false deregister) are printed to the console rather than thrown. LIST prints a count followed by
 * a table of all tags.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    internal sealed class CmdCreateTag
    {
        private const string NameArgument = "name";
        private const string TopLevelArgument = "topLevel";

        private readonly GlobalTagsRegistry registry;

        internal CmdCreateTag(GlobalTagsRegistry registry)
        {
            this.registry = registry;
        }

        public CmdBase Command => new Cmd("CREATE",
                                               "Creates a global tag.",
                                               Execute,
                                               new MandatoryArgument(NameArgument, "Name of the tag."),
                                               new SwitchArgument('t', TopLevelArgument, "Include to indicate that the tag should be top-level."));

        private void Execute(UserArgumentValues arguments)
        {
            if (!arguments.GetValueForArgument(NameArgument, out string name))
            {
                return;
            }

            // Every character must be a letter, digit or whitespace, so "my tag 2" passes and
            // "my-tag" fails on the '-'. An empty name passes, because All is true on an empty
            // sequence.
            if (!name.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
            {
                Console.WriteLine(name + " is not a valid tag name.");
                return;
            }

            // Only the switch's presence matters; no value is read for it.
            bool  isTopLevel = arguments.ArgumentIsPresent(TopLevelArgument);
            GlobalTag registeredTag = registry.RegisterTag(name, isTopLevel);
            // RegisterTag reports failure by returning null, and no exception is expected here.
            if (registeredTag == null)
            {
                Console.WriteLine("Failed to create new tag " + name + ".");
                return;
            }

            // The message text comes from GlobalTag's own string formatting.
            Console.WriteLine(string.Format("Created {0}.", registeredTag));
        }
    }

    internal sealed class CmdListTags
    {
        /// <summary>
        /// One static tabulator is shared by every instance, and its columns are fixed: name, uid,
        /// and the top-level flag rendered as a check mark string.
        /// </summary>
        private static readonly Tabulator<GlobalTag> tabulator =
            new Tabulator<GlobalTag>(new ColumnDefinition<GlobalTag>("name", e => e.Name),
                                          new ColumnDefinition<GlobalTag>("uid", e => e.Uid),
                                          new ColumnDefinition<GlobalTag>("top-level", e => e.IsTopLevel.ToCheckMarkString()));

        private readonly GlobalTagsRegistry registry;

        internal CmdListTags(GlobalTagsRegistry registry)
        {
            this.registry = registry;
        }

        public CmdBase Command => new Cmd("LIST", "Lists global tags.", Execute);

        private void Execute()
        {
            GlobalTag[] tags = registry.AllTags;
            // An empty registry prints a message instead of a count of zero and an empty table.
            if (tags.Length == 0)
            {
                Console.WriteLine("No global tags.");
                return;
            }

            Console.WriteLine(string.Format("Number of global tags: {0}", tags.Length));
            Console.WriteLine(tabulator.Tabulate(tags, false));
        }
    }

    internal sealed class CmdDeleteTag
    {
        private const string NameArgument = "name";

        private readonly GlobalTagsRegistry registry;

        internal CmdDeleteTag(GlobalTagsRegistry registry)
        {
            this.registry = registry;
        }

        public CmdBase Command => new Cmd("DELETE", "Deletes a global tag.", Execute, new MandatoryArgument(NameArgument, "Name of the tag."));

        private void Execute(UserArgumentValues arguments)
        {
            if (!arguments.GetValueForArgument(NameArgument, out string name))
            {
                return;
            }

            // Letters, digits and whitespace pass here, matching the names that CREATE accepts.
            if (!name.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
            {
                Console.WriteLine(name + " is not a valid tag name.");
                return;
            }

            // A false result covers every refusal by the registry; the reason is not reported.
            if (!registry.DeregisterTag(name))
            {
                Console.WriteLine("Failed to remove tag with name " + name + ".");
                return;
            }

            Console.WriteLine("Removed " + name + ".");
        }
    }
}
