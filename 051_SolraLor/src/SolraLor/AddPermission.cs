/*
 * Registers an ADD console command that builds a Permission from user arguments and hands it to
 * the NetManager. The constructor creates the Cmd with its argument list and adds it to the given
 * CmdLevel, and the interpreter later calls Execute with the parsed values. Execute resolves the
 * client and target names, parses the priority, ownership and control enums, and stops with a
 * console message at the first step that fails. Register is reached only when every earlier step
 * has succeeded.
 */
using System;

using PRIRORA.SolraLor.Permissions;
using PRIRORA.CmdInterp;

namespace SolraLor
{
    class AddPermission
    {
        readonly PRIRORA.SolraLor.NetManager _netManager;

        internal AddPermission(PRIRORA.SolraLor.NetManager netManager, CmdLevel plugin)
        {
            _netManager = netManager;

            // The last argument is an OptionalArgument, not a MandatoryArgument, and Execute falls
            // back to Listener when "control" is absent.
            var command = new Cmd("ADD", "Add a permission to the database.", Execute,
                                      new MandatoryArgument("appliesTo", "Domain to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                                      new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"),
                                      new MandatoryArgument("priority", "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                                      new MandatoryArgument("level", "Level of ownership of the client ('guest' or 'owner')"),
                                      new OptionalArgument("control", "Level of control that client has ('listener' or 'controller'"));

            plugin.AddCmd(command);
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                string appliesTo;
                args.GetValueForArgument("appliesTo", out appliesTo);
                // The name is wrapped in a DomainName and resolved through the NetManager; a fully
                // masked address is treated as "could not resolve".
                var clientAddress = _netManager.Resolve(new PRIRORA.SolraLor.DomainName(appliesTo));

                if (clientAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve domain '{0}'", appliesTo);
                    return;
                }

                string targetString;
                args.GetValueForArgument("target", out targetString);
                var target = _netManager.Resolve(new PRIRORA.SolraLor.DomainName(targetString));

                // Same rule as for the client: a fully masked target aborts before any enum is
                // parsed.
                if (target.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve target '{0}'", targetString);
                    return;
                }

                Priority priority;

                // A false return stops the command, so nothing is registered with a missing or
                // unparsable priority.
                if (!args.GetEnumValueForArgument("priority", out priority))
                {
                    Console.WriteLine("Invalid priority");
                    return;
                }

                OwnerLevel ownerLevel;

                if (!args.GetEnumValueForArgument("level", out ownerLevel))
                {
                    Console.WriteLine("Invalid ownership level");
                    return;
                }

                ControlLevel controlLevel;

                // Here a false return is not an error; it selects the default instead of aborting.
                if (!args.GetEnumValueForArgument("control", out controlLevel))
                    controlLevel = ControlLevel.Listener;

                // The constructor takes ownerLevel before priority, which is the reverse of the
                // order the command lists its arguments.
                var permission = new Permission(clientAddress, target, ownerLevel, priority, controlLevel);
                Result result = _netManager.Register(permission);

                // Any Result other than Success is printed through its string form, so the user
                // sees which failure the NetManager reported.
                if (result == Result.Success)
                    Console.WriteLine("Registered permission OK");
                else Console.WriteLine("Failed to register permission: {0}", result);
            }
            catch(Exception e)
            {
                // Exceptions from resolution, parsing or registration end up here and are reduced
                // to their message; the command itself returns normally.
                Console.WriteLine("Encountered an error adding permission: {0}", e.Message);
            }
        }
    }
}
