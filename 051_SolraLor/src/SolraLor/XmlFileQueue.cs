/*
 * Backs a console GROUP command whose behaviour depends on which optional arguments are given.
 * With none it lists every group name; a group name alone lists that group's entries; a name with
 * an index shows the single entry there; a name, index and host assigns the host to that position.
 * The host is resolved through the network manager's table before the assignment. Any exception
 * raised along the way is caught and printed.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes;
using PRIRORA.CmdInterp;
using System;

namespace SolraLor
{
    /// <summary>
    /// Provides context-related commands for manipulating groups of hosts.
    /// </summary>
    internal sealed class XmlFileQueue
    {
        /// <summary>
        /// Provides the address table and the domains used for group lookups and assignments.
        /// </summary>
        private readonly NetManager netManager;

        /// <summary>
        /// Constructs a new group commands.
        /// </summary>
        /// <param name="netManager">The context of the group commands.</param>
        internal XmlFileQueue(NetManager netManager) => this.netManager = netManager;

        /// <summary>
        /// The command for listing groups and assigning hosts to groups.
        /// </summary>
        public CmdBase ProcessContext => new Cmd("GROUP",
            "Show groups and assign hosts to groups.",
            ShowOrAssignGroup,
            new OptionalArgument("groupName",
                "Assign the host to the group of this name (literal string)"),
            new OptionalArgument("groupIndex",
                "Give the host this index within the group (int value >= 0)"),
            new OptionalArgument("host",
                "The host to assign {0}",
                "(numerical Host ID OR a name string)"));


        void ShowOrAssignGroup(UserArgumentValues arguments)
        {
            try
            {
                if (arguments.GetValueForArgument("groupName", out var aGroup))
                {
                    // When no integer index is obtained, the whole group is listed instead.
                    if (arguments.GetInt32ValueForArgument("groupIndex", out var anInt))
                    {
                        // In the default unchecked context the cast wraps, so -1 becomes index
                        // 65535 and 70000 becomes 4464. The printed messages still show the number
                        // as entered.
                        var groupInd = new Index((ushort)anInt);

                        if (arguments.GetValueForArgument("host", out var ahost))
                        {
                            // A fully masked result is treated as a failed resolution and stops
                            // the command before any assignment.
                            var anAddress = netManager.Table.Resolve(ahost, Address.FullyMasked);
                            if (anAddress.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '" + ahost + "'");
                                return;
                            }

                            // Add or replace the host at the index
                            if (netManager.Domains.AssignToGroup(anAddress, new GroupingID(aGroup, groupInd)))
                            {
                                Console.WriteLine(string.Format("Assigned host to group '{0}' index: {1}",
                                                        aGroup, anInt));
                            }
                            else
                            {
                                Console.WriteLine("Failed to assign host to group");
                            }
                        }
                        else
                        {
                            // List this host
                            var entry = netManager.Domains.GetGroup(aGroup)[groupInd];
                            Console.WriteLine(string.Format("{0}.{1}: {2}",
                                                aGroup, anInt, entry.Name));
                        }
                    }
                    else
                    {
                        // List this group
                        var group = netManager.Domains.GetGroup(aGroup);
                        foreach (var entry in group) Console.WriteLine(string.Format("{0}: {1}", entry.Key, entry.Value.Name));
                    }
                }
                else
                {
                    // List all groups
                    foreach (var group in netManager.Domains.GroupNames) { Console.WriteLine(group ?? ""); }
                }
            }
            catch (Exception ex)
            {
                // Errors from any branch, such as a failed group lookup, are reported on the
                // console instead of propagating out of the command.
                Console.WriteLine("Encountered error: " + ex.Message);
            }
        }
    }
}
