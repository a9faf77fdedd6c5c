/*
 * Provides the "LIST" command, which prints every logical device domain in the registry,
 * optionally filtered by tags. The callback takes a snapshot of the registry's domains as an
 * array. If the optional tag argument is given, it resolves each comma-separated name through
 * GlobalTagsRegistry and keeps only the slots that pass HasTags. It then prints one line per slot
 * with its name, address and tags, or a single message when none remain.
 */
using System;
using System.Linq;
using System.Text;
using PRIRORA;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Command class to list logicals within the system.
    /// </summary>
    sealed class ListLogicalsCmd
    {
        /// <summary>
        /// Optional, so the listing runs unfiltered when the argument is absent.
        /// </summary>
        const string tagListArg = "topLevelTags";

        readonly LogicalDevicesRegistry logicalDevicesRegistry;
        readonly GlobalTagsRegistry tagRegistry;

        internal ListLogicalsCmd(LogicalDevicesRegistry logicalDevicesRegistry, GlobalTagsRegistry tagRegistry)
        {
            this.logicalDevicesRegistry = logicalDevicesRegistry;
            this.tagRegistry = tagRegistry;
        }

        /// <summary>
        /// The command to execute.
        /// </summary>
        public CmdBase ListCmd
            => new Cmd(
                "LIST",
                "Lists logical devices.",
                ListLogicalsCmdDelegate,
                new OptionalArgument(
                    tagListArg,
                    "Any metadata tags by which to filter results (comma separated)."));


        void ListLogicalsCmdDelegate(UserArgumentValues argsUsed)
        {
            // Copied to an array so the optional filter can replace it and its Length can be
            // checked afterwards.
            Slot[] logicalMembersDomains = logicalDevicesRegistry.AllLogicalDeviceDomains.ToArray();

            if (argsUsed.GetValueForArgument(tagListArg, out string tagStr))
            {
                // For example, "a, b,zz" splits and trims to "a", "b" and "zz". Any name that
                // GetTag resolves to null is dropped by WhereNotNull, and the names of the
                // resolved tags are kept.
                string[] tagNames
                    = tagStr
                        .Split(',')
                        .Select(s => s.Trim())
                        .Select(tagRegistry.GetTag)
                        .WhereNotNull()
                        .Select(t => t.Name)
                        .ToArray();

                // A local function, so the Where below can use it as a method group while it
                // captures tagNames.
                bool HasAllTags(Slot slot)
                    => slot.HasTags(tagNames);

                logicalMembersDomains
                    = logicalMembersDomains
                        .Where(HasAllTags)
                        .ToArray();
            }

            // Covers both an empty registry and a filter that matched nothing.
            if(logicalMembersDomains.Length == 0)
            {
                Console.WriteLine("No logical devices found.");
            }
            else
            {
                foreach(Slot logicalMembersDomain in logicalMembersDomains)
                {
                    StringBuilder tagsStr = new StringBuilder("Tags: ");

                    if (logicalMembersDomain.Tags.Any())
                    {
                        // isFirst puts ", " only before the second and later names, giving "Tags:
                        // a, b"; a slot with no tags gets "Tags: None.".
                        bool isFirst = true;
                        foreach (ITag tag in logicalMembersDomain.Tags)
                        {
                            tagsStr.Append((isFirst) ? tag.Name : ", " + tag.Name);
                            isFirst = false;
                        }
                    }
                    else
                    {
                        tagsStr.Append("None.");
                    }

                    // Prints each device as its quoted name, its address in brackets, and then the
                    // tags text.
                    Console.WriteLine(
                        "\"{0}\" [{1}] {2}",
                        logicalMembersDomain.Name,
                        logicalMembersDomain.Address,
                        tagsStr.ToString()
                    );
                }
            }
        }
    }
}
