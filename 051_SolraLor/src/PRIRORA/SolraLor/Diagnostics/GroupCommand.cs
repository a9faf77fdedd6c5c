/*
 * Implements the GROUP console command, whose action depends on how many of its three optional
 * arguments are present. With no arguments it lists group names. With a group name it lists that
 * group's index-to-domain entries; with a name and index it prints the one domain at that slot.
 * With a name, index and host it assigns the resolved host to that group. Any exception is caught
 * and printed as one line.
 */
namespace PRIRORA.SolraLor.Diagnostics
{
    using System;
    using System.ComponentModel.Composition;
    using CmdInterp;
    using Groups;

    /// <summary>
    /// Exported as a Command for MEF discovery; the NetManager is injected through the importing
    /// constructor.
    /// </summary>
    [Export(typeof(Command))]
    internal sealed class GroupCommand : Command
    {
        readonly NetManager netManager;

        [ImportingConstructor]
        GroupCommand([Import] NetManager netManager) { this.netManager = netManager; }

        public override CmdBase Cmd
        {
            get
            {
                return
                    new Cmd("GROUP",
                            "Show groups and assign hosts to groups.",
                            this.ShowGroups,
                            new OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"),
                            new OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"),
                            new OptionalArgument("host", "The host to assign {0}", HostFormatHelpString));
            }
        }

        void ShowGroups(UserArgumentValues argumentValues)
        {
            try
            {
                string groupName;
                if (argumentValues.GetValueForArgument("groupName", out groupName))
                {
                    int groupIndex;
                    if (argumentValues.GetInt32ValueForArgument("groupIndex", out groupIndex))
                    {
                        // The parsed int is cast to ushort to build the group Index used both for
                        // assignment and for lookup.
                        var groupID = new Index((ushort)groupIndex);
                        string hostFormString;
                        if (argumentValues.GetValueForArgument("host", out hostFormString))
                        {
                            // Address.FullyMasked is passed in and a fully masked result is
                            // treated as "not resolved", so the command stops before any group
                            // change.
                            var ip = netManager.Table.Resolve(hostFormString, Address.FullyMasked);
                            if (ip.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '{0}'", hostFormString);
                                return;
                            }

                            // AssignToGroup reports success as a bool; on success the domain is
                            // fetched again so the printed index is the one actually stored.
                            if (netManager.Domains.AssignToGroup(ip, new GroupingID(groupName, groupID)))
                            {
                                // Index 0 asks for the lowest free index: the one the host was given is printed.
                                Console.WriteLine("Assigned host to group '{0}' index: {1}", groupName, ((IGroupable)netManager.Domains.GetDomain(ip)).GroupingID.Index);
                            }
                            else
                            {
                                Console.WriteLine("Failed to assign host to group");
                            }

                            return;
                        }
                        else
                        {
                            // Without a host, a name and an index only look up and print the
                            // domain already at that slot; nothing is assigned.
                            var dict = netManager.Domains.GetGroup(groupName);
                            var d = dict[groupID];
                            Console.WriteLine("{0}.{1}: {2}", groupName, groupIndex, d.Name);
                        }
                    }
                    else
                    {
                        var dict = netManager.Domains.GetGroup(groupName);
                        foreach (var kv in dict)
                        {
                            // Each entry's key is the group index and its value the domain,
                            // printed by name.
                            Console.WriteLine("{0}: {1}", kv.Key, kv.Value.Name);
                        }
                    }
                }
                else
                {
                    foreach (string name in netManager.Domains.GroupNames)
                    {
                        Console.WriteLine("{0}", name);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered error: {0}", e.Message);
            }
        }
    }
}
