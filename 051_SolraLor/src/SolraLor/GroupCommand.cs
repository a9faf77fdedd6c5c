/*
 * Provides the GROUP command, whose behaviour depends on which of its optional arguments are
 * supplied. With no group name it lists the group names. With a group name alone it lists that
 * group's index-to-host entries, and adding an index shows the single host at that index. Adding a
 * host as well resolves that host and assigns it to the group at that index. Every branch works
 * through the net manager, and any exception is caught and printed.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Groups;

namespace SolraLor
{
    internal sealed class GroupCommand
    {
        private readonly NetManager m_solraLorManager;

        internal GroupCommand(NetManager solraLorManager)
        {
            m_solraLorManager = solraLorManager;
        }

        public CmdBase Cmd
        {
            get { return new Cmd("GROUP", "Show groups and assign hosts to groups.", ShowGroups, new OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"), new OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"), new OptionalArgument("host", "The host to assign {0}", "(numerical Host ID OR a name string)")); }
        }

        private void ShowGroups(UserArgumentValues args)
        {
            try
            {
                string gName;
                // Without a group name, any index or host given is ignored and the group names are
                // listed instead.
                if (args.GetValueForArgument("groupName", out gName))
                {
                    int gIndex;
                    // A group name with a host but no index lists the whole group; the host is not
                    // used.
                    if (args.GetInt32ValueForArgument("groupIndex", out gIndex))
                    {
                        // In an unchecked context the cast keeps only the low 16 bits, so -1
                        // becomes 65535 and 65536 becomes 0.
                        var index = new Index((ushort)gIndex);

                        string hostName;
                        if (args.GetValueForArgument("host", out hostName))
                        {
                            // The host is resolved through the net table with FullyMasked as the
                            // second argument, and a fully masked result is treated as unresolved.
                            var host = m_solraLorManager.Table.Resolve(hostName, Address.FullyMasked);
                            if (host.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '" + hostName + "'");
                                return;                                
                            }

                            if (!m_solraLorManager.Domains.AssignToGroup(host, new GroupingID(gName, index)))
                            {
                                Console.WriteLine("Failed to assign host to group");
                            }
                            else
                            {
                                Console.WriteLine($"Assigned host to group '{gName}' index: {gIndex}");
                            }
                        }
                        else
                        {
                            // The output shows the index exactly as typed, not the cast value: -1
                            // prints "-1" but looks up entry 65535.
                            var host = m_solraLorManager.Domains.GetGroup(gName)[index];

                            Console.WriteLine($"{gName}.{gIndex}: {host.Name}");
                        }
                    }
                    else
                    {
                        var g = m_solraLorManager.Domains.GetGroup(gName);

                        foreach (var host in g)
                        {
                            // Each entry pairs an index (the key) with a host (the value).
                            Console.WriteLine($"{host.Key}: {host.Value.Name}");
                        }
                    }
                }
                else
                {
                    foreach (var name in m_solraLorManager.Domains.GroupNames)
                    {
                        Console.WriteLine(name);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered error: " + e.Message);
            }
        }
    }
}
