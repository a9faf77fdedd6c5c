/*
 * Handles the GROUP console command, whose action depends on which optional arguments are present.
 * With no groupName, every group name is listed. With groupName alone, every index and domain name
 * in that group is printed. Adding groupIndex prints the single domain at that index, and adding
 * host as well assigns the resolved host to that group and index. The host is ignored unless both
 * groupName and groupIndex are given. All errors are caught and printed.
 */
using System;
using JetBrains.Annotations;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;

namespace SolraLor
{
    internal sealed class GroupCommand
    {
        private readonly NetManager netManager;

        internal GroupCommand(NetManager netManager)
        {
            this.netManager = netManager;
        }

        [NotNull]
        public CmdBase Command =>
            new Cmd("GROUP", "Show groups and assign hosts to groups.", Execute,
                new OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"),
                new OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"),
                new OptionalArgument("host", "The host to assign {0}", "(numerical Host ID OR a name string)")
            );

        private void Execute(UserArgumentValues arguments)
        {
            try
            {
                if (arguments.GetValueForArgument("groupName", out string groupName))
                {
                    if (arguments.GetInt32ValueForArgument("groupIndex", out int groupIndex))
                    {
                        // In the default unchecked context this cast wraps values that do not fit
                        // a ushort, so 65536 becomes 0 and -1 becomes 65535.
                        Index index = new Index((ushort) groupIndex);
                        if (arguments.GetValueForArgument("host", out string host_string))
                        {
                            // FullyMasked is passed as the second argument, and a fully masked
                            // result is treated as an unresolved host.
                            var resolve = netManager.Table.Resolve(host_string, Address.FullyMasked);
                            if (resolve.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '" + host_string + "'");
                            }
                            else if (netManager.Domains.AssignToGroup(resolve,
                                new GroupingID(groupName, index)))
                            {
                                Console.WriteLine($"Assigned host to group '{groupName}' index: {groupIndex}");
                            }
                            else
                            {
                                Console.WriteLine("Failed to assign host to group");
                            }
                        }
                        else
                        {
                            // Any exception from this lookup, for example when the group or index
                            // cannot be found, is reported by the catch below.
                            Domain domain = netManager.Domains.GetGroup(groupName)[index];
                            Console.WriteLine($"{groupName}.{groupIndex}: {domain.Name}");
                        }
                    }
                    else
                    {
                        // Each pair holds an index within the group as its key and a domain as its
                        // value; only the domain name is printed.
                        foreach (var pair in netManager.Domains.GetGroup(groupName))
                            Console.WriteLine($"{pair.Key}: {pair.Value.Name}");
                    }
                }
                else
                {
                    // This is the fallback when groupName is absent; any other arguments given are
                    // ignored.
                    foreach (var name in netManager.Domains.GroupNames)
                        Console.WriteLine(name);
                }
            }
            catch (Exception ex)
            {
                // Catching here turns any failure in resolution, assignment or lookup into a
                // single console message.
                Console.WriteLine("Encountered error: " + ex.Message);
            }
        }
    }
}
