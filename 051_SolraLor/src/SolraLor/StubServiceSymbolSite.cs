/*
 * Handles the REMOVE permission command. It resolves the applies-to and target names to addresses
 * through the domains manager, then asks the permissions manager to deregister the permission for
 * that pair. The outcome, or an exception's message, is written to the console.
 */
using System;
namespace SolraLor
{
    using PRIRORA.CmdInterp;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Permissions;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// Implementation of the 'REMOVE' (permission) command.
    /// </summary>
    internal sealed class StubServiceSymbolSite
    {
        #region Public methods.

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="domains">Parent domains manager.</param>
        /// <param name="permissionsManager">Parent permissions manager.</param>
        internal StubServiceSymbolSite(DomainsManager domains, PermissionsManager permissionsManager)
        {
            _domains = domains;
            _permissionsManager = permissionsManager;
        }

        /// <summary>
        /// Gets the remove command.
        /// </summary>
        internal CmdBase ChangeMemory => new Cmd
        (
            "REMove", "Remove a permission from the database.", HandleRemoveCommand,
            new MandatoryArgument
            (
                 "appliesTo",
                 "Client to which the permission applies {0}",
                 "(numerical Host ID OR a name string)"
            ),
            new MandatoryArgument
            (
                 "target",
                 "Domain targeted by the permission {0}",
                 "(dot-separated, numerical address OR domain name)"
            )
        );

        #endregion

        #region Private methods.

        // Handles REMOVE command.
        private void HandleRemoveCommand(UserArgumentValues userArgumentValues)
        {
            // The try wraps the whole handler, so exceptions from DomainName construction,
            // resolution or deregistration all become one console message.
            try
            {
                // Get arguments and validate them.
                // Get applies to domain and validate it.
                userArgumentValues.GetValueForArgument("appliesTo", out string appliesTo);
                // A fully masked address from Resolve ends the command with an "Unable to resolve
                // client" message.
                var appliesToDomain = _domains.Resolve(new DomainName(appliesTo), new RoutingAssignerArgs.IoStyle());

                if (appliesToDomain.IsFullyMasked)
                {
                    Console.WriteLine($"Unable to resolve client '{appliesTo}'");
                    return;
                }

                // Get target domain and validate it.
                userArgumentValues.GetValueForArgument("target", out string target);
                var targetDomain = _domains.Resolve(new DomainName(target), new RoutingAssignerArgs.IoStyle());

                // All good so make permission object.
                Result result = _permissionsManager.Deregister(appliesToDomain, targetDomain);

                // Only Success is reported as OK; any other Result is printed by name.
                if (result == Result.Success)
                {
                    Console.WriteLine("Removed permission OK");
                }
                else
                {
                    Console.WriteLine($"Failed to remove permission: {result}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error removing permission: " + ex.Message);
            }
        }

        #endregion

        #region Private data members.

        private readonly DomainsManager _domains;
        private readonly PermissionsManager _permissionsManager;

        #endregion
    }
}
