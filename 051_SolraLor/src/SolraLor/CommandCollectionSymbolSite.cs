/*
 * Removes a named global tag from the registry for the DELETE command. It first checks that the
 * name contains only letters or digits, then reports success or failure on the console.
 */
using System;
namespace SolraLor
{
    using System.Linq;

    using PRIRORA.CmdInterp;

    using PRIRORA.SolraLor.Tagging;

    /// <summary>
    /// Implementation of the 'DELETE' (tag) command.
    /// </summary>
    internal sealed class CommandCollectionSymbolSite
    {
        #region Public methods.

        internal CommandCollectionSymbolSite(GlobalTagsRegistry globalTagsRegistry)
        {
            _globalTagsRegistry = globalTagsRegistry;
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        public CmdBase ChangeMemory => new Cmd
        (
            "DELETE",
            "Deletes a global tag.",
            HandleDeleteCommand,
            new MandatoryArgument
            (
                NameArgName,
                "Name of the tag."
            )
        );

        #endregion

        #region Private methods.

        private void HandleDeleteCommand(UserArgumentValues userArgumentValues)
        {
            string name;

            // A false result means no value was obtained for the name, and the handler returns
            // without printing anything.
            if (!userArgumentValues.GetValueForArgument(NameArgName, out name))
            {
                return;
            }

            // Every character must be a letter or digit, so "tag1" passes while "tag 1" and
            // "tag-1" are rejected. An empty string passes, because All over no characters is
            // true.
            if (!name.All(char.IsLetterOrDigit))
            {
                Console.WriteLine($"{name} is not a valid tag name.");
                return;
            }

            // The boolean from DeregisterTag alone chooses the message; a false result is reported
            // with no further detail.
            if (!_globalTagsRegistry.DeregisterTag(name))
            {
                Console.WriteLine($"Failed to remove tag with name {name}.");
            }
            else
            {
                Console.WriteLine($"Removed {name}.");
            }
        }

        #endregion

        #region Private data members.

        private readonly GlobalTagsRegistry _globalTagsRegistry;

        private const string NameArgName = "name";
        #endregion
    }
}
