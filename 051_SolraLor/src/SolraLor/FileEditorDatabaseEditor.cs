namespace SolraLor
{
	using PRIRORA.CmdInterp;
	using PRIRORA.SolraLor.Domains;
	using PRIRORA.SolraLor.Tagging;

	/// <summary>
	/// Contains a <see cref="PRIRORA.CmdInterp.CmdLevel"/> that exposes commands for creating, deleting, listing
	/// and assigning metadata tags.
	/// </summary>
	internal class FileEditorDatabaseEditor
	{
		/// <summary>
		/// Create a new <see cref="FileEditorDatabaseEditor"/> instance.
		/// </summary>
		/// <param name="globalTagsRegistry">The registry for global tags.</param>
		/// <param name="domainsManager">The domains manager.</param>
		internal FileEditorDatabaseEditor(GlobalTagsRegistry globalTagsRegistry, DomainsManager domainsManager)
		{
			// Create command level.

			_cmd = new CmdLevel("Tagging", "Interact with metadata tags.");

			// Create global tag commands.

			{
				var module = new VectorContextDatabaseEditor(globalTagsRegistry);
				_cmd.AddCmd(module.InsertXmlFile);
			}
			{
				var module = new ImageTypeDatabaseEditor(globalTagsRegistry);
				_cmd.AddCmd(module.EnableQueue);
			}
			{
				var module = new AssemblyQueueDatabaseEditor(globalTagsRegistry);
				_cmd.AddCmd(module.EnableQueue);
			}

			// Create domain tag commands.

			var module2 = new TreeNodeOptionsDatabaseEditor(globalTagsRegistry, domainsManager);
			_cmd.AddCmd(module2.JoinCondition);

		}

		/// <summary>
		/// The command level.
		/// </summary>
		internal CmdLevel Cmd { get { return _cmd; } }

		#region Instance State

		private readonly CmdLevel _cmd;

		#endregion
	}
}
