/*
 * Registers a GROUP console command and, when it runs, chooses one of four actions by how many of
 * its optional arguments were given. With none it lists group names, with a name it lists that
 * group's entries, with a name and index it shows one member, and with all three it assigns a host
 * to that slot. Arguments are read in the order groupName, groupIndex, host, so a later one only
 * counts when every earlier one is present. Every result and error goes to the console.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Groups;

namespace SolraLor
{
    internal class ConditionEditor
    {
        private readonly NetManager activePath;

        public ConditionEditor(NetManager activePath, CmdLevel optionsPosition)
        {
            this.activePath = activePath;

            optionsPosition.AddCmd(new Cmd("GROUP", "Show groups and assign hosts to groups.", ProcessDevice,
                new OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"),
                new OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"),
                new OptionalArgument("host", "The host to assign {0}", "(numerical Host ID OR a name string)")));
        }

        /// <summary>
        /// The parameter holds the parsed user arguments; the NetManager field is reached only
        /// through this.activePath.
        /// </summary>
        private void ProcessDevice(UserArgumentValues activePath)
        {
            try
            {
                if (activePath.GetValueForArgument("groupName", out string groupName))
                {
                    if (activePath.GetInt32ValueForArgument("groupIndex", out int groupIndex))
                    {
                        // The cast keeps only the low 16 bits of the int, so an index of 70000
                        // becomes 4464.
                        var path = new Index((ushort) groupIndex);
                        if (activePath.GetValueForArgument("host", out string hostQuery))
                        {
                            var hostAddress = this.activePath.RebuildMenu.Resolve(hostQuery);

                            // A fully masked address means the host query did not resolve, so the
                            // command stops before touching any group.
                            if (hostAddress.IsFullyMasked)
                            {
                                Console.WriteLine("Unable to resolve domain '{0}'", hostQuery);
                                return;
                            }

                            // The bool returned by AssignToGroup alone decides which message is
                            // printed.
                            if (this.activePath.AssignToGroup(hostAddress, new GroupingID(groupName, path)))
                                Console.WriteLine("Assigned host to group '{0}' index: {1}", groupName, groupIndex);
                            else
                                Console.WriteLine("Failed to assign host to group");
                        }
                        else
                        {
                            // A name and an index without a host read that slot instead of writing
                            // it, printed as name.index: host name.
                            var group = this.activePath.GetGroup(groupName);
                            var groupHost = group[path];
                            Console.WriteLine("{0}.{1}: {2}", groupName, groupIndex, groupHost.Name);
                        }
                    }
                    else
                    {
                        // A name alone prints each entry of the group as its key followed by the
                        // host's name.
                        foreach (var entry in this.activePath.GetGroup(groupName))
                            Console.WriteLine("{0}: {1}", entry.Key, entry.Value.Name);
                    }
                }
                else
                {
                    // With no arguments, only the group names are printed.
                    foreach (var name in this.activePath.GroupNames)
                        Console.WriteLine("{0}", name);
                }
            }
            catch (Exception e)
            {
                // Any exception from resolution, lookup or assignment ends the command with its
                // message instead of propagating to the command interpreter.
                Console.WriteLine("Encountered error: {0}", e.Message);
            }
        }
    }
}
