/*
 * Implements the GROUP command, which acts on whichever optional arguments are given. With none it
 * lists group names, with a name it lists that group, and with a name and index it shows one
 * member. With all three it assigns the resolved host to that group slot.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.Utils;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Domains;
using System;

namespace SolraLor
{
	internal sealed class GroupCommand
	{
		internal GroupCommand( NetManager netManager )
		{
			this.netManager	= netManager;
		}

		public CmdBase Command
		=> new Cmd("GROUP", "Show groups and assign hosts to groups.", Execute,
					new OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"),
					new OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"),
					new OptionalArgument("host", "The host to assign {0}", "(numerical Host ID OR a name string)")
				);

		private void Execute( UserArgumentValues args )
		{
			try
			{
				if( args.GetValueForArgument("groupName", out string groupNameStr) )
				{
					if( args.GetInt32ValueForArgument("groupIndex", out int groupIndexInt) )
					{
						// The index is narrowed to ushort before the group Index is built.
						var groupIndex	= new Index( (ushort) groupIndexInt );

						if( args.GetValueForArgument("host", out string host) )
						{
							// Address.FullyMasked is passed as the fallback, and a fully masked
							// result is treated as not found.
							var	address	= netManager.Table.Resolve( host, Address.FullyMasked	);
							if( address.IsFullyMasked )
							{
								Console.WriteLine( "Unable to resolve domain '" + host + "'" );
								return;
							}

							if( netManager.Domains.AssignToGroup( address, new GroupingID(groupNameStr, groupIndex) ) )
							{
								Console.WriteLine( $"Assigned host to group '{groupNameStr}' index: {groupIndexInt}" );
							}
							else
							{
								Console.WriteLine( "Failed to assign host to group" );
							}
						}
						else
						{
							// A missing group or index is not checked here; whatever exception it
							// raises is reported by the catch below.
							var dom = netManager.Domains.GetGroup( groupNameStr ) [ groupIndex ];
							Console.WriteLine( $"{groupNameStr}.{groupIndexInt}: {dom.Name}" );
						}
					}
					else
					{
						foreach( var dom in netManager.Domains.GetGroup( groupNameStr ) )
						{
							Console.WriteLine( $"{dom.Key}: {dom.Value.Name}" );
						}
					}
				}
				else
				{
					foreach( var name in netManager.Domains.GroupNames )
					{
						Console.WriteLine( name );
					}
				}
			}
			catch( Exception ex )
			{
				// Errors from any branch are printed as one line with the exception message rather
				// than passed on to the caller.
				Console.WriteLine( "Encountered error: " + ex.Message );
			}
		}

		readonly	NetManager	netManager;
	}
}
