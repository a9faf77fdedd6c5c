/*
 * Prints each registered logical device on one line as its quoted name, bracketed address and tag
 * list. An optional comma-separated argument narrows the output to devices carrying the named
 * tags. Each tag name is trimmed and resolved through the global tags registry, and names it does
 * not resolve are dropped before filtering.
 */
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class ListLogicalsCommand
    {
        #region Members

        private const string tagsArgument = "topLevelTags";
        private readonly LogicalDevicesRegistry logicalsRegistry;
        private readonly GlobalTagsRegistry tagsRegistry;

        #endregion

        #region Constructor

        internal ListLogicalsCommand
        (
            LogicalDevicesRegistry registry, GlobalTagsRegistry tagsRegsitry
        )
        {
            logicalsRegistry = registry;
            tagsRegistry = tagsRegsitry;
        }

        #endregion

        #region Public

        public CmdBase Command =>
            new Cmd("LIST", "Lists logical devices.", ListLogicals,
                new OptionalArgument(tagsArgument, "Any metadata tags by which to filter results (comma separated)."));

        #endregion

        #region Methods

        private void ListLogicals(UserArgumentValues args)
        {
            // Copied to an array so the optional filter can replace it and its Length can be
            // checked.
            var logicalsDev = logicalsRegistry.AllLogicalDeviceDomains.ToArray();

            if (args.GetValueForArgument(tagsArgument, out var tags))
            {
                // For input " alpha, beta ,gamma" the lookups use "alpha", "beta" and "gamma". Any
                // null result from GetTag is removed by WhereNotNull, and the registry tag's own
                // Name is used in place of the typed text.
                var tagNames = tags.Split(',').Select((tag) => tag.Trim()).Select(tagsRegistry.GetTag)
                                   .WhereNotNull().Select((tag) => tag.Name).ToArray();
                logicalsDev = logicalsDev.Where((logicalDev) => logicalDev.HasTags(tagNames)).ToArray();
            }

            // Reached both when the registry holds no devices and when the tag filter leaves none.
            if (logicalsDev.Length == 0)
            {
                System.Console.WriteLine("No logical devices found.");
                return;
            }

            foreach (var logicalDev in logicalsDev)
            {
                var tagBuilder = new System.Text.StringBuilder("Tags: ");
                if (logicalDev.Tags.Any())
                {
                    var first = true;
                    foreach (var tag in logicalDev.Tags)
                    {
                        // Only the first tag is written without a leading ", ". A null name in a
                        // later position still yields ", ", since C# string concatenation treats
                        // null as empty.
                        tagBuilder.Append(first ? tag.Name ?? string.Empty : ", " + tag.Name);
                        first = false;
                    }
                } else tagBuilder.Append("None.");

                // Output looks like "Pump" [address] Tags: a, b, or ends with Tags: None. when the
                // device has no tags.
                System.Console.WriteLine(string.Format("\"{0}\" [{1}] {2}", logicalDev.Name, logicalDev.Address, tagBuilder.ToString()));
            }
        }

        #endregion
    }
}
