/*
 * Provides one GROUP console command whose three optional arguments choose between listing group
 * names, listing a group's members, showing one slot, and assigning a host to a slot. The group
 * data comes through the domains held by the given NetManager.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Groups;
using System;

namespace SolraLor
{
    internal sealed class GroupCmd
    {
        private readonly NetManager netManager;

        internal GroupCmd(NetManager netManager)
        {
            this.netManager = netManager;
        }

        public CmdBase Command =>
            new Cmd("GROUP", "Show groups and assign hosts to groups.", Execute,
                new OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"),
                new OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"),
                new OptionalArgument("host", "The host to assign {0}", "(numerical Host ID OR a name string)"));

        /// <summary>
        /// Chooses a branch by which arguments are present. With no groupName, all group names are
        /// listed. With a name only, the group's index and host-name pairs are listed. With name
        /// and index, the host at that index is shown. With all three, the host is assigned to that
        /// slot. Any exception is reported by the catch at the end.
        /// </summary>
        private void Execute(UserArgumentValues args)
        {
            try
            {
                string groupName;
                if (args.GetValueForArgument("groupName", out groupName))
                {
                    int index;
                    if (args.GetInt32ValueForArgument("groupIndex", out index))
                    {
                        // The parsed int is converted to ushort to build the group Index used by
                        // both the show and the assign branches.
                        Index groupIndex = new Index((ushort)index);
                        string host;
                        if (args.GetValueForArgument("host", out host))
                        {
                            // A host that does not resolve comes back fully masked, and that
                            // result is treated as unknown.
                            var domain = this.netManager.Table.Resolve(host, Address.FullyMasked);
                            if (domain.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '{0}'", host);
                                return;
                            }
                            if (this.netManager.Domains.AssignToGroup(domain, new GroupingID(groupName, groupIndex)))
                            {
                                Console.WriteLine("Assigned host to group '{0}' index: {1}", groupName, index);
                            }
                            else
                            {
                                Console.WriteLine("Failed to assign host to group");
                            }
                        }
                        else
                        {
                            var group = this.netManager.Domains.GetGroup(groupName);
                            // The host is read straight from the group's indexer, so a missing
                            // group or slot surfaces through the catch below.
                            var host2 = group[groupIndex];
                            Console.WriteLine("{0}.{1}: {2}", groupName, index, host2.Name);
                        }
                    }
                    else
                    {
                        var group = this.netManager.Domains.GetGroup(groupName);
                        foreach (var pair in group)
                        {
                            Console.WriteLine("{0}: {1}", pair.Key, pair.Value.Name);
                        }
                    }
                }
                else
                {
                    foreach (var name in this.netManager.Domains.GroupNames)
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
