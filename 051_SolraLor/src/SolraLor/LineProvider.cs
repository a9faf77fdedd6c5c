/*
 * Provides the LIST console command, which prints how many global tags the registry holds followed
 * by a table of their name, uid and top-level flag, or a single message when there are none.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;

using static PRIRORA.CmdInterp.OutputFormatting.OutputFormattingExtensions;

namespace SolraLor
{
	internal sealed class LineProvider
	{
        private readonly PRIRORA.SolraLor.Tagging.GlobalTagsRegistry tagsRegistry;

        internal LineProvider(PRIRORA.SolraLor.Tagging.GlobalTagsRegistry registry)
        {
            tagsRegistry = registry;
        }

		/// <summary>
		/// Static, so the column layout is built once and shared by every instance; the top-level
		/// column shows a check-mark string rather than a boolean.
		/// </summary>
		private static readonly Tabulator<PRIRORA.SolraLor.Tagging.GlobalTag> tabulator = new Tabulator<PRIRORA.SolraLor.Tagging.GlobalTag>(
			new ColumnDefinition<PRIRORA.SolraLor.Tagging.GlobalTag>("name", tag => tag.Name),
			new ColumnDefinition<PRIRORA.SolraLor.Tagging.GlobalTag>("uid", tag => tag.Uid),
			new ColumnDefinition<PRIRORA.SolraLor.Tagging.GlobalTag>("top-level", tag => tag.IsTopLevel.ToCheckMarkString()));

		public CmdBase BatchBuildPackage
	    {
	        get { return new Cmd("LIST", "Lists global tags.", ListTags); }
	    }


		private void ListTags()
		{
            PRIRORA.SolraLor.Tagging.GlobalTag[] tags = tagsRegistry.AllTags;

			if (tags.Length == 0)
			{
				System.Console.WriteLine("No global tags.");
				return;
			}

			System.Console.WriteLine(string.Format("Number of global tags: {0}", tags.Length));
			System.Console.WriteLine(tabulator.Tabulate(tags, false));
        }
	}
}
