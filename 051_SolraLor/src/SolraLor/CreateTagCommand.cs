/*
 * Defines the CREATE command, which checks a requested name and registers a new global tag with
 * the registry, marking it top-level when the t switch is given.
 */
using System;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    internal sealed class CreateTagCommand
    {
        private readonly GlobalTagsRegistry m_tagsManager;
        private const string NAME_ARGUMENT_NAME = "name";
        private const string TOP_LEVEL_ARGUMENT_NAME = "topLevel";

        internal CreateTagCommand(GlobalTagsRegistry tagsManager)
        {
            m_tagsManager = tagsManager;
        }

        public CmdBase CREATE_CMD
        {
            get { return new Cmd("CREATE", "Creates a global tag.", Create, new MandatoryArgument(NAME_ARGUMENT_NAME, "Name of the tag."), new SwitchArgument('t', TOP_LEVEL_ARGUMENT_NAME, "Include to indicate that the tag should be top-level.")); }
        }
 
        private void Create(UserArgumentValues argumentValues)
        {
            string name;
            if (!argumentValues.GetValueForArgument(NAME_ARGUMENT_NAME, out name))
            {
                return;
            }

            // Only letters, digits and whitespace are allowed, so "red car" passes while "red-car"
            // is rejected before the registry is asked.
            if (!name.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
            {
                Console.WriteLine(name + " is not a valid tag name.");
                return;   
            }

            var topLevel = argumentValues.ArgumentIsPresent(TOP_LEVEL_ARGUMENT_NAME);

            // A null return from RegisterTag counts as failure; the registry's reason is not shown
            // to the user.
            var theNewTag = m_tagsManager.RegisterTag(name, topLevel);
            if (theNewTag == null)
            {
                Console.WriteLine("Failed to create new tag " + name + ".");
                return;
            }

            // The confirmation prints the tag through its own string form, not the name that was
            // typed.
            Console.WriteLine($"Created {theNewTag}.");
        }
    }
}
