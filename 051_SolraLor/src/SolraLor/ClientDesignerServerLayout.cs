/*
 * Provides the ADD permissions command. It resolves a client and a target domain, parses priority
 * and ownership level and an optional control level, then registers the resulting permission. Each
 * failed step prints a message and stops, so nothing is registered unless both names resolve and
 * both mandatory levels parse.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.SolraLor.Diagnostics.Permissions;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    /// <summary>
    /// Exported as a PermissionsCommand so composition can collect it with the other permission
    /// commands; the importing constructor receives its dependencies.
    /// </summary>
    [Export(typeof (PermissionsCommand))]
    sealed class ClientDesignerServerLayout : PermissionsCommand
    {
        readonly DomainsManager domains;
        readonly PermissionsManager permissions;

        [ImportingConstructor]
        ClientDesignerServerLayout([Import] DomainsManager domains, [Import] PermissionsManager permissions)
        {
            this.domains = domains;
            this.permissions = permissions;
        }

        /// <summary>
        /// Builds a new command description on each read; AddPermission is the handler that
        /// receives the parsed arguments.
        /// </summary>
        public override PRIRORA.CmdInterp.CmdBase Cmd
        {
            get
            {
                return new PRIRORA.CmdInterp.Cmd(
                    "ADD", "Add a permission to the database.",
                    AddPermission,
                    new PRIRORA.CmdInterp.MandatoryArgument("appliesTo", "Domain to which the permission applies {0}", "(numerical Host ID OR a name string)"),
                    new PRIRORA.CmdInterp.MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"),
                    new PRIRORA.CmdInterp.MandatoryArgument("priority", "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
                    new PRIRORA.CmdInterp.MandatoryArgument("level", "Level of ownership of the client ('guest' or 'owner')"),
                    new PRIRORA.CmdInterp.OptionalArgument("control", "Level of control that client has ('listener' or 'controller'")
                );
            }
        }

        void AddPermission(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            try
            {
                string appliesTo;
                args.GetValueForArgument("appliesTo", out appliesTo);
                // A fully masked address is how Resolve reports a name it could not resolve, so it
                // is checked before use.
                var clientAddress = this.domains.Resolve(new PRIRORA.SolraLor.DomainName(appliesTo));
                if (clientAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve domain '{0}'", appliesTo);
                    return;
                }

                string target;
                args.GetValueForArgument("target", out target);
                var targetAddress = this.domains.Resolve(new PRIRORA.SolraLor.DomainName(target));
                if (targetAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve target '{0}'", target);
                    return;
                }

                Priority priority;
                // Priority and level are mandatory, so a false return stops the command with a
                // message.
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
                // Control is optional: whenever no value is obtained, the client is registered as
                // a listener.
                if (!args.GetEnumValueForArgument("control", out controlLevel))
                    controlLevel = ControlLevel.Listener;

                // The constructor takes ownership level before priority, which is the reverse of
                // the order the command arguments use.
                var permission = new Permission(clientAddress, targetAddress, ownerLevel, priority, controlLevel);
                var result = this.permissions.Register(permission);
                // Any result other than Success is printed, so the reason for a refusal is
                // visible.
                if (result == Result.Success)
                    Console.WriteLine("Registered permission OK");
                else
                    Console.WriteLine("Failed to register permission: {0}", result);
            }
            catch (Exception ex)
            {
                // An exception from resolving, parsing or registering ends the command with its
                // message instead of reaching the interpreter.
                Console.WriteLine("Encountered an error adding permission: {0}", ex.Message);
            }
        }
    }
}
