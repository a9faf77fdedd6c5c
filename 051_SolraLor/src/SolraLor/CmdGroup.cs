/*
 * Handles a single GROUP console command whose behaviour depends on how many of its optional
 * arguments are given. With no arguments it lists the group names, with only groupName it lists
 * each index and domain name of that group, and adding groupIndex prints the one domain at that
 * position. Adding host as well resolves the host through the NetManager's table and assigns it to
 * that group position. Any exception raised along the way is caught and only its message is
 * printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;

namespace SolraLor
{
    internal sealed class CmdGroup
    {
        private readonly NetManager netManager;

        internal CmdGroup(NetManager netManager)
        {
            this.netManager = netManager;
        }

        public CmdBase Command =>
            new Cmd("GROUP",
                    "Show groups and assign hosts to groups.",
                    Execute,
                    new OptionalArgument(
                                         "groupName",
                                         "Assign the host to the group of this name (literal string)"),
                    new OptionalArgument(
                                         "groupIndex",
                                         "Give the host this index within the group (int value >= 0)"),
                    new OptionalArgument(
                                         "host",
                                         "The host to assign {0}",
                                         "(numerical Host ID OR a name string)"));

        private void Execute(UserArgumentValues arguments)
        {
            try
            {
                if (arguments.GetValueForArgument("groupName", out string groupName))
                {
                    // groupIndex is read only when groupName is present, and host only when both
                    // are, so a host without a group name falls through to listing the group
                    // names.
                    if (arguments.GetInt32ValueForArgument("groupIndex", out int groupIndex))
                    {
                        // In an unchecked context the cast keeps only the low 16 bits, so 65537
                        // becomes index 1 and -1 becomes 65535.
                        Index index = new Index((ushort)groupIndex);

                        if (arguments.GetValueForArgument("host", out string resource))
                        {
                            // Address.FullyMasked is passed as the fallback, and a fully masked
                            // result is treated as a failed lookup.
                            Address address = this.netManager.Table.Resolve(resource, Address.FullyMasked);
                            if (address.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '" + resource + "'");
                                return;
                            }

                            if (this.netManager.Domains.AssignToGroup(address, new GroupingID(groupName, index)))
                            {
                                // The message echoes the int as the user typed it, not the ushort
                                // used for the assignment.
                                Console.WriteLine(string.Format("Assigned host to group '{0}' index: {1}", groupName, groupIndex));
                            }
                            else
                            {
                                Console.WriteLine("Failed to assign host to group");
                            }
                        }
                        else
                        {
                            // Lookup failures here, such as an unknown group or index, surface as
                            // exceptions that the catch below reports.
                            Domain domain = this.netManager.Domains.GetGroup(groupName)[index];
                            Console.WriteLine(string.Format("{0}.{1}: {2}", groupName, groupIndex, domain.Name));
                        }
                    }
                    else // group specified but no groupIndex
                    {
                        var domains = this.netManager.Domains.GetGroup(groupName);
                        foreach (var entry in domains)
                        {
                            Console.WriteLine(string.Format("{0}: {1}", entry.Key, entry.Value.Name));
                        }
                    }
                }
                else // no group specified. print available group names
                {
                    foreach (string name in this.netManager.Domains.GroupNames)
                    {
                        Console.WriteLine(name);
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
