/*
 * Defines a GROUP console command whose behaviour depends on which optional arguments are
 * supplied. With no groupName, it lists all group names. With groupName only, it lists each index
 * and member name of that group. With groupName and groupIndex, it shows the one member at that
 * index. If host is also given, it resolves the host and assigns it to that group and index.
 */
using System;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;

namespace PRIRORA.SolraLor {
  internal sealed class RegistryManager {
    readonly NetManager netManager;

    internal RegistryManager(NetManager netManager) {
      this.netManager = netManager;
    }

    public CmdBase JoinPlugin {
      get {
        return new Cmd("GROUP", "Show groups and assign hosts to groups.",
        ShowOrAssignGroup,
        new OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"),
        new OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"),
        new OptionalArgument("host", "The host to assign {0}", "(numerical Host ID OR a name string)"));
      }
    }

    void ShowOrAssignGroup(UserArgumentValues arguments) {
      try {
        string groupName;
        if (arguments.GetValueForArgument("groupName", out groupName)) {
          int groupIndex;
          // groupIndex is only read once groupName is present. If groupIndex is missing or not an
          // integer, the whole group is listed.
          if (arguments.GetInt32ValueForArgument("groupIndex", out groupIndex)) {
            Groups.Index index = new Groups.Index((ushort)groupIndex);
            string host;
            if (arguments.GetValueForArgument("host", out host)) {
              // Resolve the domain
              Address address = this.netManager.Table.Resolve(host, Address.FullyMasked);
              if (address.IsFullyMasked) {
                Console.WriteLine(string.Format("Unable to resolve domain '{0}'", host));
                return;
              }

              // Assign the host to the group
              if (this.netManager.Domains.AssignToGroup(address, new Groups.GroupingID(groupName, index))) {
                Console.WriteLine(string.Format("Assigned host to group '{0}' index: {1}", groupName, groupIndex));
              } else {
                Console.WriteLine("Failed to assign host to group");
              }
            } else {
              // Pick out the host to describe
              Domain domain = this.netManager.Domains.GetGroup(groupName)[index];
              Console.WriteLine(string.Format("{0}.{1}: {2}", groupName, groupIndex, domain.Name));
            }
          } else {
            // Display the group
            foreach (var item in this.netManager.Domains.GetGroup(groupName)) {
              Console.WriteLine(string.Format("{0}: {1}", item.Key, item.Value.Name));
            }
          }
        } else {
          foreach (string group in this.netManager.Domains.GroupNames) {
            Console.WriteLine(string.Format("{0}", group));
          }
        }
      } catch (Exception e) {
        Console.WriteLine(string.Format("Encountered error: {0}", e.Message));
      }
    }
  }
}
