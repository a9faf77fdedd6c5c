namespace SolraLor
{
	using PRIRORA.CmdInterp.OutputFormatting;
	using PRIRORA.SolraLor.Tagging;
	using System;

	/// <summary>
	/// Exposes commands for listing global tags. Global tags are tags that are detached from the namespace.
	/// </summary>
	internal sealed class AssemblyQueueDatabaseEditor
	{
		/// <summary>
		/// Create a new <see cref="AssemblyQueueDatabaseEditor"/> instance.
		/// </summary>
		/// <param name="globalTagsRegistry">The registry for global tags.</param>
		internal AssemblyQueueDatabaseEditor(GlobalTagsRegistry globalTagsRegistry)
		{
			_globalTagsRegistry = globalTagsRegistry;
		}

		#region Commands

		/// <summary>
		/// Obtain an object that can be added to a command level and exposes commands for listing
		/// global tags.
		/// </summary>
		public PRIRORA.CmdInterp.CmdBase EnableQueue
		{
			get
			{
				return new PRIRORA.CmdInterp.Cmd("LIST", "Lists global tags.", InsertXmlFile);
			}
		}

		#endregion

		#region Command Delegates

		/// <summary>
		/// List global tags.
		/// </summary>
		void InsertXmlFile()
		{
			GlobalTag[] tags = _globalTagsRegistry.AllTags;
			// An empty registry prints a message rather than an empty table.
			if (tags.Length == 0)
			{
				Console.WriteLine("No global tags.");
				return;
			}

			Console.WriteLine(string.Format("Number of global tags: {0}", tags.Length));

			// The second argument is passed to the tabulator as false.
			Console.WriteLine(_tabulator.Tabulate(tags, false));
		}


		#endregion

		#region Constants

		/// <summary>
		/// This is shared by all instances because the column definitions depend only on GlobalTag
		/// and hold no instance state.
		/// </summary>
		private static readonly Tabulator<GlobalTag> _tabulator = new Tabulator<GlobalTag>(new ColumnDefinition<GlobalTag>[]
		{
			new ColumnDefinition<GlobalTag>("name", (tag) => tag.Name),
			new ColumnDefinition<GlobalTag>("uid", (tag) => tag.Uid),
			new ColumnDefinition<GlobalTag>("top-level", (tag) => tag.IsTopLevel.ToCheckMarkString())
		});

		#endregion

		#region Instance State

		private readonly GlobalTagsRegistry _globalTagsRegistry;

		#endregion

	}
}
