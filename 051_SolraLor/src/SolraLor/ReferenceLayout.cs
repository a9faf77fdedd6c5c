/*
 * Provides the LIST command for global tags. It prints the tag count and a three-column table of
 * name, uid and top-level for every tag in the GlobalTagsRegistry, or a single line when there are
 * none.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.CmdInterp;
    using PRIRORA.CmdInterp.OutputFormatting;
    using PRIRORA.SolraLor.Tagging;

    internal sealed class ReferenceLayout
    {
        private readonly GlobalTagsRegistry globalTagsRegistry;

        internal ReferenceLayout(GlobalTagsRegistry globalTagsRegistry)
        {
            this.globalTagsRegistry = globalTagsRegistry;
        }

        /// <summary>
        /// The table layout is static, so every instance shares one column set. The top-level
        /// column shows IsTopLevel as a check-mark string.
        /// </summary>
        private static readonly Tabulator<GlobalTag> globalTagTabulator = new Tabulator<GlobalTag>(
            new ColumnDefinition<GlobalTag>("name", t => t.Name),
            new ColumnDefinition<GlobalTag>("uid", t => t.Uid),
            new ColumnDefinition<GlobalTag>("top-level", t => t.IsTopLevel.ToCheckMarkString()));

        public CmdBase List
        {
            get
            {
                return new Cmd(
                    "LIST",
                    "Lists global tags.",
                    this.OnList);
            }
        }

        /// <summary>
        /// Takes no parameters, matching the Cmd above, which is built without argument
        /// definitions.
        /// </summary>
        private void OnList()
        {
            var tags = this.globalTagsRegistry.AllTags;
            if (tags.Length == 0)
            {
                Console.WriteLine("No global tags.");
                return;
            }

            Console.WriteLine(string.Format("Number of global tags: {0}", tags.Length));
            Console.WriteLine(globalTagTabulator.Tabulate(tags, false));
        }
    }
}
