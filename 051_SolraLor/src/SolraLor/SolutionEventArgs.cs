/*
 * Registers a GROUP console command that lists group names, shows group members, or assigns a host
 * to a group slot, depending on which optional arguments are present. GroupService branches on
 * argument presence. With no groupName it prints every name in NetManager.GroupNames. A groupName
 * alone prints each entry of that group. Adding a groupIndex prints the single member at that
 * index. Adding a host as well resolves it and calls AssignToGroup with a GroupingID built from
 * the name and index.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Groups;

namespace SolraLor
{
    class SolutionEventArgs
    {
        readonly NetManager _netManager;

        public SolutionEventArgs(NetManager netManager,
                           CmdLevel consoleInterpreter)
        {
            _netManager = netManager;

            // The host argument is consulted only when groupName and a valid groupIndex are both
            // present; host without an index lists the whole group instead.
            consoleInterpreter.AddCmd(new Cmd("GROUP",
                                                             "Show groups and assign hosts to groups.",
                                                             GroupService,
                                                             new Argument[]
                                                             {
                                                                 new OptionalArgument("groupName",
                                                                                    "Assign the host to the group of this name (literal string)"),
                                                                 new OptionalArgument("groupIndex",
                                                                                    "Give the host this index within the group (int value >= 0)"),
                                                                 new OptionalArgument("host",
                                                                                    "The host to assign {0}",
                                                                                    "(numerical Host ID OR a name string)")
                                                             }));
        }

        void GroupService(UserArgumentValues argsDB)
        {
            try
            {
                string groupName;
                if (argsDB.GetValueForArgument("groupName", out groupName))
                {
                    int groupIndex;
                    // If groupIndex is absent or does not parse as an int, control goes to the
                    // else branch, which lists the whole group.
                    if (argsDB.GetInt32ValueForArgument("groupIndex", out groupIndex))
                    {
                        // Index takes a ushort, so the int is narrowed here. Values from 0 to
                        // 65535 keep their value through the cast.
                        var index = new Index((ushort)groupIndex);

                        string hostName;
                        if (argsDB.GetValueForArgument("host", out hostName))
                        {
                            // Resolve is given Address.FullyMasked as its second argument, and a
                            // fully masked result is treated as an unresolved host name.
                            var host = _netManager.SaveClient.Resolve(hostName, Address.FullyMasked);

                            if (host.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '{0}'", hostName);
                                return;
                            }
                            
                            // AssignToGroup reports success as a bool. The message prints the
                            // original int groupIndex, not the narrowed Index.
                            if (_netManager.AssignToGroup(address: host,
                                                       identifier: new GroupingID(name: groupName,
                                                                                  index: index)))
                            {
                                Console.WriteLine("Assigned host to group '{0}' index: {1}",
                                                  groupName,
                                                  groupIndex);
                            }
                            else
                            {
                                Console.WriteLine("Failed to assign host to group");
                            }

                            // Returning here means the member lookup below runs only when no host
                            // was supplied.
                            return;
                        }

                        // Any exception from GetGroup, or from indexing it with a slot it lacks,
                        // is caught below and printed as "Encountered error".
                        var netGroup = _netManager.GetGroup(groupName);

                        var domain = netGroup[index];

                        Console.WriteLine("{0}.{1}: {2}",
                                          groupName,
                                          groupIndex,
                                          domain.Name);
                    }
                    else
                    {
                        var netGroup = _netManager.GetGroup(groupName);

                        // Each entry is printed as its Key followed by the Name of its Value.
                        foreach (var group in netGroup)
                            Console.WriteLine("{0}: {1}", group.Key, group.Value.Name);
                    }
                }
                else
                {
                    // With no groupName supplied, the command prints only the group names.
                    foreach (var name in _netManager.GroupNames)
                        Console.WriteLine("{0}", name);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered error: {0}",
                                  e.Message);
            }
        }
    }
}
