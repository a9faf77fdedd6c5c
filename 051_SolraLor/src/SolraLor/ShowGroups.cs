/*
 * Registers a GROUP console command whose behaviour depends on which of its three positional
 * arguments are given. With no group name it lists all group names, and with a name alone it lists
 * that group's entries by key and domain name. Adding an index shows the one domain at that index,
 * and adding a host as well assigns that host to the group at that index.
 */
using System;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Groups;
using PRIRORA.CmdInterp;

namespace SolraLor
{
    class ShowGroups
    {
        readonly PRIRORA.SolraLor.NetManager _netManager;

        public ShowGroups(PRIRORA.SolraLor.NetManager netManager, CmdLevel plugin)
        {
            _netManager = netManager;

            var command = new Cmd("GROUP", "Show groups and assign hosts to groups.", Execute,
                                      new OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"),
                                      new OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"),
                                      new OptionalArgument("host", "The host to assign {0}", "(numerical Host ID OR a name string)"));

            plugin.AddCmd(command);
        }

        void Execute(UserArgumentValues stuff)
        {
            try
            {
                string groupName;

                if (stuff.GetValueForArgument("groupName", out groupName))
                {
                    int groupIndex;

                    // A false return, whether the index is absent or not an integer, falls back to
                    // listing the whole group.
                    if (stuff.GetInt32ValueForArgument("groupIndex", out groupIndex))
                    {
                        // The int is narrowed to ushort; in the default unchecked context a value
                        // outside 0 to 65535 wraps, so -1 becomes 65535.
                        var index = new Index((ushort)groupIndex);

                        string hostName;

                        if (stuff.GetValueForArgument("host", out hostName))
                        {
                            // A fully masked result from this Resolve means the host name did not
                            // resolve.
                            var address = _netManager.DisconnectDisk.Resolve(hostName, Address.FullyMasked);

                            if (address.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '{0}'", hostName);
                                return;
                            }

                            // AssignToGroup reports success as a bool; the message echoes the
                            // index exactly as the user typed it.
                            if (_netManager.AssignToGroup(address, new GroupingID(groupName, index)))
                                Console.WriteLine("Assigned host to group '{0}' index: {1}", groupName, groupIndex);
                            else Console.WriteLine("Failed to assign host to group");
                        }
                        else
                        {
                            var group = _netManager.GetGroup(groupName);
                            var domain = group[index];
                            // The index is printed as typed, while the lookup used the narrowed
                            // ushort value.
                            Console.WriteLine("{0}.{1}: {2}", groupName, groupIndex, domain.Name);
                        }
                    }
                    else
                    {
                        foreach (var entry in _netManager.GetGroup(groupName))
                            Console.WriteLine("{0}: {1}", entry.Key, entry.Value.Name);
                    }
                }
                else
                {
                    foreach (var name in _netManager.GroupNames)
                        Console.WriteLine("{0}", name);
                }
            }
            catch (Exception e)
            {
                // Errors from group lookup, indexing or assignment are reduced to their message.
                Console.WriteLine("Encountered error: {0}", e.Message);
            }
        }
    }
}
