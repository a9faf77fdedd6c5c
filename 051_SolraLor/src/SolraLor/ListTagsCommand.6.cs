/*
 * Implements the LIST command. It prints the number of global tags and a table of their name, uid
 * and top-level flag, or a short message when the registry has none.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Tagging;
using System;

namespace SolraLor
{
	internal sealed class ListTagsCommand
	{
		internal ListTagsCommand( GlobalTagsRegistry registry )
		{
			this.registry	= registry;
		}

		////////////////////////////

		private static readonly Tabulator<GlobalTag> tagTable = new Tabulator<GlobalTag>
		(
			new ColumnDefinition<GlobalTag>( "name",		( tag ) => tag.Name ),
			new ColumnDefinition<GlobalTag>( "uid",			( tag ) => tag.Uid ),
			new ColumnDefinition<GlobalTag>( "top-level",	( tag ) => tag.IsTopLevel.ToCheckMarkString() )
		);

		////////////////////////////

		public CmdBase Command
		=> new Cmd( "LIST", "Lists global tags.", Execute );

		private void Execute()
		{
			var tags = registry.AllTags;

			// An empty registry prints only this message rather than a count and table.
			if( tags.Length == 0 )
			{
				Console.WriteLine( "No global tags." );
				return;
			}

			Console.WriteLine( $"Number of global tags: {tags.Length}" );
			Console.WriteLine( tagTable.Tabulate(tags, false) );
		}

		////////////////////////////

		private readonly GlobalTagsRegistry	registry;
	}
}
