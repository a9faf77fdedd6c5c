namespace SolraLor
{
	using PRIRORA.SolraLor;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Implements commands for interrogating <see cref="Groups"/> and assigning hosts to them.
	/// </summary>
	internal sealed class XmlFileLoaderDatabaseEditor
	{
		/// <summary>
		/// Create a new <see cref="XmlFileLoaderDatabaseEditor"/> instance.
		/// </summary>
		/// <param name="netManager">I/O Net instance for exposure as a command.</param>
		internal XmlFileLoaderDatabaseEditor(NetManager netManager)
		{
			_netManager = netManager;
		}

		#region Commands

		/// <summary>
		/// Obtain a command for exposure at a level.
		/// </summary>
		public PRIRORA.CmdInterp.CmdBase ExtractControl
		{
			get
			{
				return new PRIRORA.CmdInterp.Cmd("GROUP", "Show groups and assign hosts to groups.",
					EnableQueue, new PRIRORA.CmdInterp.OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"),
					new PRIRORA.CmdInterp.OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"),
					new PRIRORA.CmdInterp.OptionalArgument("host", "The host to assign {0}", "(numerical Host ID OR a name string)"));
			}
		}

		#endregion

		#region Command Delegates

		/// <summary>
		/// Display groups and obtain information on hosts within them.
		/// </summary>
		void EnableQueue(PRIRORA.CmdInterp.UserArgumentValues results)
		{
			// Every failure is printed and swallowed so that a bad argument never ends the command
			// session.
			try
			{
				string groupName;
				if (results.GetValueForArgument("groupName", out groupName))
				{
					// groupName given

					int groupIndex;
					// Without an index the whole named group is listed, so both groupName and
					// groupIndex are needed before a host can be assigned or a single slot shown.
					if (results.GetInt32ValueForArgument("groupIndex", out groupIndex))
					{
						// group and index given

						var index = new PRIRORA.SolraLor.Groups.Index((ushort)groupIndex);

						string domainString;
						if (results.GetValueForArgument("host", out domainString))
						{
							// host given - we are making an assignment

							Address address = _netManager.Table.Resolve(domainString, Address.FullyMasked);
							// A fully masked address is the fallback passed to Resolve, so it
							// signals that the host string matched nothing.
							if (address.IsFullyMasked)
							{
								Console.WriteLine("Unable to resolve domain '" + domainString + "'");
								return;
							}

							if (_netManager.Domains.AssignToGroup(address, new PRIRORA.SolraLor.Groups.GroupingID(groupName, index)))
							{
								Console.WriteLine(string.Format("Assigned host to group '{0}' index: {1}", groupName, groupIndex));
							}
							else
							{
								Console.WriteLine("Failed to assign host to group");
							}
						}
						else
						{
							// no host - we are showing what is there

							PRIRORA.SolraLor.Domains.Domain domain = _netManager.Domains.GetGroup(groupName)[index];
							// An index with no domain may throw here, and the outer catch reports
							// it as an error message rather than ending the command.
							Console.WriteLine(string.Format("{0}.{1}: {2}", groupName, groupIndex, domain.Name));
						}
					}
					else
					{
						// get named group and iterate across it

						foreach (KeyValuePair<PRIRORA.SolraLor.Groups.Index, PRIRORA.SolraLor.Domains.Domain> kvp in _netManager.Domains.GetGroup(groupName))
							Console.WriteLine(string.Format("{0}: {1}", kvp.Key, kvp.Value.Name));
					}
				}
				else
				{
					// iterate named groups

					foreach (string name in _netManager.Domains.GroupNames)
						Console.WriteLine(name);
				}
			}
			catch (Exception e)
			{
				// Only the message is printed and the stack trace is dropped.
				Console.WriteLine("Encountered error: " + e.Message);
			}
		}
		#endregion

		#region Instance State

		private readonly NetManager _netManager;

		#endregion
	}
}
