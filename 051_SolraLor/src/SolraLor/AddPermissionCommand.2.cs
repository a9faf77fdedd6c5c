/*
 * Builds the console command ADD, which resolves two domain arguments, reads three enumeration
 * arguments and registers a new permission with the permissions manager. The Command property only
 * describes the arguments and hands the interpreter the Execute delegate, which runs when the user
 * invokes the command. Execute checks the inputs in order and stops at the first failure with a
 * console message, so nothing is registered unless both domains resolve and both priority and
 * level parse. Any exception raised inside Execute is caught and printed instead of reaching the
 * interpreter.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    /// <summary>
    /// Command for adding permissions.
    /// </summary>
    internal sealed class AddPermissionCommand
    {
        #region Private fields

        private readonly DomainsManager domainsManager;
        private readonly PermissionsManager permissionsManager;

        #endregion

        internal AddPermissionCommand(DomainsManager domainsManager,
                                                  PermissionsManager permissionsManager)
        {
            this.domainsManager = domainsManager;
            
            this.permissionsManager = permissionsManager;
        }

        internal CmdBase Command
        {
            get
            {
                // A new Cmd is built on each read; the first four arguments are mandatory and
                // "control" is optional, so Execute has to cope with it being absent.
                return new Cmd("ADD",
                               "Add a permission to the database.",
                               Execute,
                               new MandatoryArgument("appliesTo",
                                                     "Domain to which the permission applies {0}",
                                                     "(numerical Host ID OR a name string)"),
                               new MandatoryArgument("target",
                                                     "Domain targeted by the permission {0}",
                                                     "(dot-separated, numerical address OR domain name)"),
                               new MandatoryArgument("priority",
                                                     "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                               new MandatoryArgument("level",
                                                     "Level of ownership of the client ('guest' or 'owner')"),
                               new OptionalArgument("control",
                                                     "Level of control that client has ('listener' or 'controller'"));
            }
        }


        private void Execute(UserArgumentValues args)
        {
            try
            {
                string clientString;
                // The return value is not checked here; an unknown client shows up as a fully
                // masked address from Resolve, and an exception from DomainName or Resolve ends in
                // the catch below.
                args.GetValueForArgument("appliesTo", out clientString);
                var client = domainsManager.Resolve(new DomainName(clientString));

                // A fully masked address is what Resolve gives back when the name cannot be
                // matched, so the command stops before building a permission.
                if (client.IsFullyMasked)
                {
                    System.Console.WriteLine("Unable to resolve domain '" + clientString + "'");
                    return;
                }

                string targetString;
                args.GetValueForArgument("target", out targetString);
                var target = domainsManager.Resolve(new DomainName(targetString));

                if (target.IsFullyMasked)
                {
                    System.Console.WriteLine("Unable to resolve target '" + targetString + "'");
                    return;
                }

                Priority priority;
                // A false return means no Priority value could be read, and the command stops
                // before anything is registered.
                if (!args.GetEnumValueForArgument("priority", out priority))
                {
                    System.Console.WriteLine("Invalid priority");
                    return;
                }

                OwnerLevel level;
                if (!args.GetEnumValueForArgument("level", out level))
                {
                    System.Console.WriteLine("Invalid ownership level");
                    return;
                }

                ControlLevel control;
                // Control is optional: when it is absent or unreadable, Listener is used, so "ADD
                // host1 host2 overriding owner" registers a listener permission.
                if (!args.GetEnumValueForArgument("control", out control))
                {
                    control = ControlLevel.Listener;
                }

                // The constructor takes level before priority, the opposite of the order the
                // arguments are typed in.
                var permission = new Permission(client, target, level, priority, control);
                // Register reports its outcome as a Result; any value other than Success is
                // printed by name.
                var result = permissionsManager.Register(permission);
                if (result == Result.Success)
                {
                    System.Console.WriteLine("Registered permission OK");
                }
                else
                {
                    System.Console.WriteLine(string.Format("Failed to register permission: {0}", result));
                    return;
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("Encountered an error adding permission: " + e.Message);
            }
        }
    }
}
