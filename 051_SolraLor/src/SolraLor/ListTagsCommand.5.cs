/*
 * Implements the LIST command of the tagging level, which prints every registered global tag as a
 * table of name, uid and a check mark for top-level tags.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.CmdInterp.OutputFormatting;

namespace SolraLor
{
	internal sealed class ListTagsCommand 
	{
		/// <summary>
		/// Built once and shared by all instances; each column definition maps a tag to the text of
		/// one column.
		/// </summary>
		private static readonly Tabulator<GlobalTag> tabulator = new Tabulator<GlobalTag> (
			new ColumnDefinition<GlobalTag> (
				"name" , 
				delegate(GlobalTag tag) {
					return tag.Name ;
				}
			) ,
			new ColumnDefinition<GlobalTag> (
				"uid" , 
				delegate(GlobalTag tag) {
					return tag.Uid ;
				}
			) ,
			new ColumnDefinition<GlobalTag> (
				"top-level" , 
				delegate(GlobalTag tag) {
					return tag.IsTopLevel.ToCheckMarkString () ;
				}
			)
		) ;

		private readonly GlobalTagsRegistry tagsRegistry ;

		internal ListTagsCommand (GlobalTagsRegistry tagsRegistry)
		{
			this.tagsRegistry = tagsRegistry ;
		}

		public CmdBase Command { 
			get {
				return new Cmd (
					"LIST" , 
					"Lists global tags." ,
					Execute
				) ;
			}
		}

		/// <summary>
		/// Takes no parameters, matching a command declared with no arguments.
		/// </summary>
		private void Execute () 
		{
			GlobalTag[] taglist = tagsRegistry.AllTags ;

			// When there are no tags, only this message is printed and no empty table follows.
			if (taglist.Length == 0) {
				Console.WriteLine("No global tags.") ;
				return ;
			}

			Console.WriteLine (string.Format ("Number of global tags: {0}" , taglist.Length)) ;
			Console.WriteLine (tabulator.Tabulate (taglist , false)) ;
		}
	}
}
