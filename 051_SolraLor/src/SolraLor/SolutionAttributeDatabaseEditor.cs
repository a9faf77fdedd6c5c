namespace SolraLor
{
	using PRIRORA.CmdInterp;
	using PRIRORA.SolraLor.Domains;
	using PRIRORA.SolraLor.Permissions;

	/// <summary>
	/// Class for exposing &lt;IO.Net.Core.Permission&gt; commands.
	/// </summary>
	internal class SolutionAttributeDatabaseEditor
	{
		/// <summary>
		/// Create a new <see cref="SolutionAttributeDatabaseEditor"/> instance.
		/// </summary>
		/// <param name="domainsManager">The domains manager.</param>
		/// <param name="permissionsManager">The permissions manager.</param>
		internal SolutionAttributeDatabaseEditor(DomainsManager domainsManager, PermissionsManager permissionsManager)
		{
			// This command level is made up of ADD, REMove and SHOW, in that order; all three
			// share the same managers.
			_cmd = new CmdLevel("Permission", "Add, remove and interrogate I/O Net permissions");

			{
				var module = new ContextProviderDatabaseEditor(domainsManager, permissionsManager);
				_cmd.AddCmd(module.EnableQueue);
			}

			{
				var module = new FormScopeDatabaseEditor(domainsManager, permissionsManager);
				_cmd.AddCmd(module.EnableQueue);
			}

			{
				var module = new PathStackDatabaseEditor(domainsManager, permissionsManager);
				_cmd.AddCmd(module.EnableQueue);
			}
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
