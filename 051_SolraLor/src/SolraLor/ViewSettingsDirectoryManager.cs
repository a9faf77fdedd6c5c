/*
 * Builds the GROUP command, whose behaviour depends on which of its three optional arguments are
 * given. With no group name it lists every group name, and with a name alone it lists each index
 * and domain name in that group. Adding an index prints the single domain at that index. Adding a
 * host as well resolves it through the net manager's table and assigns it to that group and index.
 * Any exception in the handler is printed as an error message.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    /// <summary>
    /// Commands for working with groups
    /// </summary>
    internal sealed class ViewSettingsDirectoryManager
    {
        private readonly NetManager netManager;

        internal ViewSettingsDirectoryManager(NetManager netManager)
        {
            this.netManager = netManager;
        }

        /// <summary>
        /// Gets the command which shows existing groups or assigns hosts to groups
        /// </summary>
        public CmdBase ReplaceDomain
        {
            get
            {
                return new Cmd(
                    "GROUP",
                    "Show groups and assign hosts to groups.",
                    ShowOrAssignGroup,
                    new OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"),
                    new OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"),
                    new OptionalArgument("host", "The host to assign {0}", "(numerical Host ID OR a name string)")
                );
            }
        }

        private void ShowOrAssignGroup(UserArgumentValues args)
        {
            try
            {
                string groupName;
                if (args.GetValueForArgument("groupName", out groupName))
                {
                    int groupIndex;
                    // The index is read only when a group name is present, and the host only when
                    // both are, so a host given without an index is ignored and the whole group is
                    // listed.
                    if (args.GetInt32ValueForArgument("groupIndex", out groupIndex))
                    {
                        // Under default unchecked arithmetic the cast wraps instead of failing, so
                        // -1 becomes 65535 and 70000 becomes 4464.
                        var index = new Index((ushort)groupIndex);

                        string host;
                        if (args.GetValueForArgument("host", out host))
                        {
                            // Resolve is given FullyMasked as its fallback, and a fully masked
                            // result is taken as no match.
                            Address address = netManager.Table.Resolve(host, Address.FullyMasked);
                            if (address.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '" + host + "'");
                                return;
                            }

                            // AssignToGroup's bool alone decides between the success and failure
                            // messages.
                            if (netManager.Domains.AssignToGroup(address, new GroupingID(groupName, index)))
                            {
                                Console.WriteLine(string.Format("Assigned host to group '{0}' index: {1}", groupName, groupIndex));
                                // Success
                            }
                            else
                            {
                                Console.WriteLine("Failed to assign host to group");
                                // Failure
                            }
                        }
                        else
                        {
                            // Reads the domain stored at that index in the named group; any
                            // exception from the lookup is reported by the outer catch.
                            var domain = netManager.Domains.GetGroup(groupName)[index];
                            Console.WriteLine(string.Format("{0}.{1}: {2}", groupName, groupIndex, domain.Name));
                        }
                    }
                    else
                    {
                        foreach (var pair in netManager.Domains.GetGroup(groupName))
                        {
                            Console.WriteLine(string.Format("{0}: {1}", pair.Key, pair.Value.Name));
                        }
                    }
                }
                else
                {
                    foreach (var group in netManager.Domains.GroupNames)
                    {
                        // A null group name prints as an empty line.
                        Console.WriteLine(group ?? "");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered error: " + ex.Message);
            }
        }
    }
}
