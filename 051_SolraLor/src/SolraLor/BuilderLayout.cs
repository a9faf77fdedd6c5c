using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;
using System;
using System.Linq;
using System.Text;

namespace SolraLor
{
    /// <summary>
    /// Provides command interpretation services related to logical structuring of I/O access.
    /// </summary>
    internal sealed class BuilderLayout
    {

        private const string topLevelTagsArgument = "topLevelTags";

        /// <summary>
        /// Logical device registry to be enquired by commands provided.
        /// </summary>
        private readonly LogicalDevicesRegistry logicalDeviceRegistry;

        /// <summary>
        /// Global tags registry used to resolve tag names.
        /// </summary>
        private readonly GlobalTagsRegistry globalTags;

        /// <summary>
        /// Provider of commands related to listing logical devices.
        /// </summary>
        /// <param name="logicalDevice">
        /// Logical I/O device registry to be enquired.
        /// </param>
        /// <param name="tags">
        /// Global tags registry to be searched by commands.
        /// </param>
        internal BuilderLayout(LogicalDevicesRegistry logicalDevice, GlobalTagsRegistry tags)
        {

            logicalDeviceRegistry = logicalDevice;
            globalTags = tags;

        }

        /// <summary>
        /// Provides command for listing logical devices filtered by tags.
        /// </summary>
        public CmdBase PrintEditor
        {

            get
            {

                return new Cmd
                (
                    "LIST",
                    "Lists logical devices.",
                    listLogicalDevices,
                    new OptionalArgument(topLevelTagsArgument, "Any metadata tags by which to filter results (comma separated).")
                    
                );

            }

        }

        /// <summary>
        /// Lists logical devices as filtered by tags.
        /// </summary>
        /// <param name="args">
        /// Arguments passed to command.
        /// </param>
        private void listLogicalDevices(UserArgumentValues args)
        {

            // The registry is copied to an array once so the tag filter and the empty check below
            // work on one snapshot.
            Slot[] logicalDevices = logicalDeviceRegistry.AllLogicalDeviceDomains.ToArray();

            if (args.GetValueForArgument(topLevelTagsArgument, out string tagNames))
            {

                // Unknown tag names resolve to null and are dropped, so "a, nosuch" filters by "a"
                // alone; if no name resolves, the array is empty and what HasTags does with it
                // decides the result.
                string[] tags = tagNames.Split(',').Select(s => s.Trim()).Select(globalTags.GetTag).WhereNotNull().Select(T => T.Name).ToArray();
                
                // Matching goes by the registered tag names, not the user's spelling, so
                // whitespace around commas has no effect.
                logicalDevices = logicalDevices.Where(D => D.HasTags(tags)).ToArray();

            }

            // The same message covers an empty registry and a filter that nothing matched.
            if(logicalDevices.Length == 0)
            {
                Console.WriteLine("No logical devices found.");
                return;

            }

            foreach (Slot logicalDevice in logicalDevices)
            {

                StringBuilder designDescription = new StringBuilder("Tags: ");

                if (logicalDevice.Tags.Any())
                {

                    // The first flag keeps a separator off the front of the list, so two tags
                    // print as "Tags: a, b".
                    bool first = true;

                    foreach (ITag tag in logicalDevice.Tags)
                    {

                        designDescription.Append((first ? "" : ", ") + tag.Name);
                        first = false;

                    }

                }
                else
                {

                    designDescription.Append("None.");

                }

                // Each device prints as "name" [address] followed by its tag list.
                Console.WriteLine(string.Format("\"{0}\" [{1}] {2}", logicalDevice.Name, logicalDevice.Address, designDescription.ToString()));

            }

        }

    }

}
