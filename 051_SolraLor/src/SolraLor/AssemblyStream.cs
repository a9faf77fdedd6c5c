/*
 * Implements the GROUP console command, which lists group names, lists a group's members, shows
 * one member by index, or assigns a resolved host to a group slot. The command built by
 * ProcessTextFile binds RunGroupCommand as its handler. The handler works through the shared
 * NetManager's host table and domain groups. Which branch runs depends on which optional arguments
 * parse, tested in order: groupName, then groupIndex, then host.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Groups;
using System;

namespace SolraLor
{
	/// <summary>
    /// Commands related to Groups. GROUP [groupName [groupIndex [host]]] - where [host] is the domain to assign to the group OR if this is not specified report all members of group only.
	/// </summary>
	internal sealed class AssemblyStream
    {
        private readonly PRIRORA.SolraLor.NetManager netManager;

        internal AssemblyStream(PRIRORA.SolraLor.NetManager manager)
	    {
		    netManager = manager;
	    }

	    public CmdBase ProcessTextFile
        {
            get
            {
                // A new Cmd is built on each read of the property; the arguments are positional
                // and optional.
                return new Cmd("GROUP", "Show groups and assign hosts to groups.",
                    RunGroupCommand,
                    new OptionalArgument("groupName", "Assign the host to the group of this name (literal string)"),
                    new OptionalArgument("groupIndex", "Give the host this index within the group (int value >= 0)"),
                    new OptionalArgument("host", "The host to assign {0}", "(numerical Host ID OR a name string)"));
            }
        }

	    private void RunGroupCommand(UserArgumentValues args)
	    {
	        try
	        {
	            if (args.GetValueForArgument("groupName", out var name))
	            {
	                // If groupIndex is absent or does not parse as an int, control falls to the
	                // list-all branch below, so a host given without an index is ignored.
	                if (args.GetInt32ValueForArgument("groupIndex", out var index))
	                {
	                    // The int is narrowed to ushort in the default unchecked context, so
	                    // out-of-range input wraps: -1 becomes 65535 and 70000 becomes 4464.
	                    var gi = new PRIRORA.SolraLor.Groups.Index((ushort)index);

	                    if (args.GetValueForArgument("host", out var domain))
	                    {
	                        var ip = netManager.Table.Resolve(domain, PRIRORA.SolraLor.Address.FullyMasked);
                            // A fully masked result is how a failed resolution is detected.
                            if (ip.IsFullyMasked)
	                        {
	                            Console.WriteLine("Unable to resolve domain '" + domain + "'");
	                            return;
	                        }

	                        if (netManager.Domains.AssignToGroup(ip, new GroupingID(name, gi)))
	                        {
	                            Console.WriteLine($"Assigned host to group '{name}' index: {index}");
	                        }
	                        else
	                        {
	                            Console.WriteLine("Failed to assign host to group");
	                        }
	                    }
	                    else
	                    {
	                        // Display
                            var domains = netManager.Domains.GetGroup(name);

	                        var node = domains[gi];

	                        Console.WriteLine($"{name}.{index}: {node.Name}");
	                    }
                    }
	                else
	                {
	                    // Display
                        var domains = netManager.Domains.GetGroup(name);

	                    foreach (var host in domains)
	                    {
	                        Console.WriteLine($"{host.Key}: {host.Value.Name}");
	                    }
	                }
	            }
	            else
	            {
	                foreach (var o in netManager.Domains.GroupNames)
	                {
	                    Console.WriteLine(o);
	                }
	            }
	        }
	        catch (Exception ex)
	        {
	            // Any exception from resolution, lookup or assignment ends the command with its
	            // message printed rather than propagating to the interpreter.
	            Console.WriteLine($"Encountered error: {ex.Message}");
	        }
	    }
    }
}
