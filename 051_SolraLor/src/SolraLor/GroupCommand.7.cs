using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
	/// <summary>
	/// Provides the command that shows groups and assigns hosts to groups.
	/// </summary>
	internal sealed class GroupCommand
	{
		private readonly NetManager netManager ;

		// Constructs an instance with the specified net manager
		internal GroupCommand (NetManager netManager) 
		{
			this.netManager = netManager ;
		}

		/// <summary>
		/// Gets the command that lists the available groups.
		/// </summary>
		public CmdBase Command {
			get {
				return new Cmd ("GROUP" , "Show groups and assign hosts to groups." , Execute , 
					new OptionalArgument ("groupName" , "Assign the host to the group of this name (literal string)") , 
					new OptionalArgument ("groupIndex" , "Give the host this index within the group (int value >= 0)") ,
					new OptionalArgument ("host" , "The host to assign {0}" , "(numerical Host ID OR a name string)")
				) ;
			}
		}

		private void Execute (UserArgumentValues arguments) 
		{			
			try {
				string groupName ;

				// With no group name at all, the command only lists group names. A group name
				// alone lists that group's entries, and name plus index either shows one entry or,
				// with a host, assigns it.
				if (arguments.GetValueForArgument ("groupName" , out groupName)) {
					int groupIndex ;

					// A group name has been provided.
					if (arguments.GetInt32ValueForArgument ("groupIndex" , out groupIndex)) {
						// A group index has been provided too.

						Index index = new Index ((ushort) groupIndex) ;

						// The index is cast to ushort unchecked, so a negative or over-range value
						// wraps instead of being rejected.
						string hostID ;
						if (arguments.GetValueForArgument ("host" , out hostID)) {
							// A host domain has also been provided : use it.

							var hostAddress = this.netManager.Table.Resolve(hostID , Address.FullyMasked) ;
							// A fully masked address means resolution failed, so nothing is
							// assigned.
							if (hostAddress.IsFullyMasked) {
								Console.WriteLine ("Unable to resolve domain '" + hostID + "'") ;
								return ;
							}

							// Assign the host to the group.
							if (this.netManager.Domains.AssignToGroup (hostAddress , new GroupingID (groupName , index))) {
								Console.WriteLine (string.Format("Assigned host to group '{0}' index: {1}",groupName,groupIndex)) ;
							}
							else {
								Console.WriteLine ("Failed to assign host to group") ;
							}
						}
						else {
							// A host domain has not been provided : list hosts in this group entry.

							Domain domain = this.netManager.Domains.GetGroup (groupName) [index] ;
							// The lookup is not checked for a missing entry, so any failure there
							// lands in the catch below as an error message.
							Console.WriteLine (string.Format ("{0}.{1}: {2}" , groupName , groupIndex , domain.Name)) ;
						}
					}
					else {
						// A group index has not been provided.

						// List group entries in this group.
						foreach (KeyValuePair<Index , Domain> entry in this.netManager.Domains.GetGroup (groupName)) {
							Console.WriteLine (string.Format ("{0}: {1}" , entry.Key , entry.Value.Name)) ;
						}
					}
				}
				else {
					// Attempt to list group names...
					foreach (string name in this.netManager.Domains.GroupNames) {
						Console.WriteLine (name??"") ;
					}
				}
			}
			catch (Exception exception) {
				// Errors from resolution, grouping or indexing are reported on the console, so the
				// command never throws to the interpreter.
				Console.WriteLine ("Encountered error: " + exception.Message) ;
			}
		}
	}
}
