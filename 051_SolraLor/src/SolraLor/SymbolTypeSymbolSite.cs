/*
 * Creates a global tag for the CREATE command, after checking that the name holds only letters,
 * digits and whitespace. The tag is marked top-level when the 't' switch is present. The registry
 * returns either the new tag or null, and the handler prints the matching message.
 */
using System;

using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>
    /// Implementation of the 'CREATE' (tag) command.
    /// </summary>
    internal sealed class SymbolTypeSymbolSite
    {
        #region Public methods.

        internal SymbolTypeSymbolSite
        (
            GlobalTagsRegistry globalTagsRegistry
        )
        {
            _globalTagsRegistry = globalTagsRegistry;
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        public CmdBase RebuildPath => new Cmd
        (
            "CREATE",
            "Creates a global tag.",
            HandleCreateCommand,
            new MandatoryArgument
            (
                NAME_ARG_NAME,
                "Name of the tag."
            ),
            new SwitchArgument
            (
                't',
                TITLE_ARG_NAME,
                "Include to indicate that the tag should be top-level."
            )
        );

        #endregion

        #region Private methods.

        private void HandleCreateCommand(UserArgumentValues userArgumentValues)
        {
            string name;

            if (!userArgumentValues.GetValueForArgument(NAME_ARG_NAME, out name))
            {
                return;
            }
            
            // Letters, digits and whitespace are accepted, so "build server" passes and
            // "build-server" is rejected. An empty name also passes, because All holds over no
            // characters.
            if (!name.All(it => char.IsLetterOrDigit(it) || char.IsWhiteSpace(it)))
            {
                Console.WriteLine($"{name} is not a valid tag name.");
                return;
            }

            // Only the switch's presence matters; it carries no value.
            bool toplevel = userArgumentValues.ArgumentIsPresent(TITLE_ARG_NAME);

            // The registry signals failure by returning null, which is checked below.
            GlobalTag tag = _globalTagsRegistry.RegisterTag(name, toplevel);

            if (tag is null)
            {
                Console.WriteLine($"Failed to create new tag {name}.");
            }
            else
            {
                // The new tag is printed through its string conversion.
                Console.WriteLine($"Created {tag}.");
            }
        }

        #endregion

        #region Private data members.

        private readonly GlobalTagsRegistry _globalTagsRegistry;

        private const string NAME_ARG_NAME = "name";
        /// <summary>
        /// Long name "topLevel" of the switch, paired with the short form 't' in the command
        /// definition.
        /// </summary>
        private const string TITLE_ARG_NAME = "topLevel";

        #endregion
    }
}
