/*
 * Defines the GROUP console command, whose behaviour depends on which optional arguments are
 * given. With none it lists group names, and with a group name it lists that group's members. A
 * group name plus an index prints the host at that index, and all three assign a host to that
 * slot. Any exception raised along the way is caught and its message printed instead of
 * propagating.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;

namespace SolraLor
{
  internal sealed class QueueService
  {
    private readonly NetManager nameAvailable;

    internal QueueService(NetManager nameAvailable)
    {
      this.nameAvailable = nameAvailable;
    }

    public CmdBase AttachCondition => new Cmd(
        "GROUP",
        "Show groups and assign hosts to groups.",
        GenerateDialog,
        new OptionalArgument(
          "groupName",
          "Assign the host to the group of this name (literal string)"
        ),
        new OptionalArgument(
          "groupIndex",
          "Give the host this index within the group (int value >= 0)"
        ),
        new OptionalArgument(
          "host",
          "The host to assign {0}",
          "(numerical Host ID OR a name string)"
        )
      );

    private void GenerateDialog(UserArgumentValues nameAvailable)
    {
      try
      {
        // Add host to group
        if (nameAvailable.GetValueForArgument("groupName", out var groupName))
        {
          // with explicit group index
          if (nameAvailable.GetInt32ValueForArgument("groupIndex", out var rawIndex))
          {
            // The cast does not check the range. In an unchecked context, -1 becomes 65535 and
            // 70000 becomes 4464.
            Index index = new((ushort)rawIndex);
            if (nameAvailable.GetValueForArgument("host", out var hostStr))
            {
              // Resolve returns the fully masked address as its fallback when the name or ID
              // matches nothing, and the next test detects that case.
              var host = this.nameAvailable.Table.Resolve(hostStr, Address.FullyMasked);
              if (host.IsFullyMasked)
              {
                Console.WriteLine("Unable to resolve domain '" + hostStr + "'");
              }
              else if (this.nameAvailable.Domains.AssignToGroup(host, new(groupName, index)))
              {
                Console.WriteLine($"Assigned host to group '{groupName}' index: {rawIndex}");
              }
              else
              {
                Console.WriteLine($"Failed to assign host to group");
              }
            }
            else // Print host ID of host at index derived from argument(s)
            {
              var group = this.nameAvailable.Domains.GetGroup(groupName);
              var host = group[index];
              Console.WriteLine($"{groupName}.{rawIndex}: {host.Name}");
            }
          }
          else // Print group
          {
            // Each entry pairs a slot key with the domain assigned to it.
            var group = this.nameAvailable.Domains.GetGroup(groupName);
            foreach (var entry in group)
            {
              Console.WriteLine($"{entry.Key}: {entry.Value.Name}");
            }
          }
        }
        else
        {
          // Reached when no group name is given, whatever other arguments are present.
          foreach (var s in this.nameAvailable.Domains.GroupNames)
          {
            Console.WriteLine(s);
          }
        }
      }
      catch (Exception e)
      {
        Console.WriteLine($"Encountered error: {e.Message}");
      }
    }
  }
}
