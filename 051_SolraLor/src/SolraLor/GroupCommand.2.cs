/*
 * Builds the console command GROUP, whose three optional arguments choose one of four actions
 * according to which are given. With no group name it lists every group name. With a name alone it
 * lists each index and domain name in that group. With a name and an index it shows the domain at
 * that index, and when a host is also given it assigns the resolved host to that group position.
 * Any exception is caught and printed.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;

namespace SolraLor
{
    /// <summary>
    /// Allows host groups to be shown and assigned via the command-line console
    /// </summary>
    internal sealed class GroupCommand
    {
        #region Private Fields
        private readonly NetManager netManager;
        #endregion

        internal GroupCommand(NetManager netManager)
        {
            this.netManager = netManager;
        }

        
        public CmdBase Command
        {
            get
            {
                // Every argument is optional, so presence decides the action; the host is only
                // read once both groupName and groupIndex have been read.
                return new Cmd("GROUP", 
                               "Show groups and assign hosts to groups.",
                               Execute,
                               new OptionalArgument("groupName",
                                                  "Assign the host to the group of this name (literal string)"),
                               new OptionalArgument("groupIndex",
                                                  "Give the host this index within the group (int value >= 0)"),
                               new OptionalArgument("host",
                                                  "The host to assign {0}",
                                                  "(numerical Host ID OR a name string)"));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                string groupName;
                if (args.GetValueForArgument("groupName", out groupName))
                {
                    int groupIndex;
                    // A false return (absent or not an integer) falls through to listing the whole
                    // group.
                    if (args.GetInt32ValueForArgument("groupIndex", out groupIndex))
                    {
                        // The cast keeps the low 16 bits in the default unchecked context, so -1
                        // becomes 65535 and 65536 becomes 0.
                        var index = new Index((ushort)groupIndex);

                        string host;
                        if (args.GetValueForArgument("host", out host))
                        {
                            // Address.FullyMasked is passed as the fallback, so a fully masked
                            // result means the host name or ID was not found.
                            var address = netManager.Table.Resolve(host, Address.FullyMasked);

                            if (address.IsFullyMasked)
                            {
                                System.Console.WriteLine("Unable to resolve domain '" + host + "'");
                                return;
                            }

                            // GroupingID pairs the group name with the index; AssignToGroup
                            // reports success as a bool.
                            if (netManager.Domains.AssignToGroup(address, new GroupingID(groupName, index)))
                            {
                                System.Console.WriteLine(string.Format("Assigned host to group '{0}' index: {1}", groupName, groupIndex));
                            }
                            else
                            {
                                System.Console.WriteLine("Failed to assign host to group");
                            }
                        }
                        else
                        {
                            // Any exception from looking up the group or the index is reported by
                            // the catch below.
                            var domain = netManager.Domains.GetGroup(groupName)[index];

                            System.Console.WriteLine(string.Format("{0}.{1}: {2}", groupName, groupIndex, domain.Name));
                        }
                    }
                    else
                    {
                        // Each entry pairs an index key with a domain, printed as "index: name".
                        foreach (var kvp in netManager.Domains.GetGroup(groupName))
                        {
                            System.Console.WriteLine(string.Format("{0}: {1}", kvp.Key, kvp.Value.Name));    
                        }
                    }
                }
                else
                {
                    foreach (var name in netManager.Domains.GroupNames)
                    {
                        // A null group name is printed as an empty line.
                        System.Console.WriteLine(name ?? "");
                    }
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("Encountered error: " + e.Message);
            }
        }
    }
}
