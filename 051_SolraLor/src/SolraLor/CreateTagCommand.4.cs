/*
 * Provides the CREATE tagging command, which checks a tag name and registers it as a global tag in
 * the imported GlobalTagsRegistry. The -t switch marks the tag top-level. Every outcome is
 * reported on the console rather than returned.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Diagnostics.Tagging;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    [Export(typeof(TaggingCommand))]
    internal sealed class CreateTagCommand : TaggingCommand
    {
        #region Arguments

        private const string NameArgument = "name";
        private const string TopLevelArgument = "topLevel";

        #endregion

        private readonly GlobalTagsRegistry tagsRegistry;

        [ImportingConstructor]
        private CreateTagCommand(GlobalTagsRegistry tagsRegistry)
        {
            this.tagsRegistry = tagsRegistry;
        }

        public override CmdBase Cmd
        {
            get
            {
                // A new Cmd is built each time the property is read. It binds CreateTag to one
                // mandatory name argument and the 't' switch.
                return new Cmd("CREATE", 
                    "Creates a global tag.",
                    CreateTag,
                    new MandatoryArgument(NameArgument, "Name of the tag."),
                    new SwitchArgument('t', TopLevelArgument, "Include to indicate that the tag should be top-level."));
            }
        }

        private void CreateTag(UserArgumentValues args)
        {
            // Obtain tag name argument value.
            string name;
            // Stops without output when no name value is obtained.
            if (!args.GetValueForArgument(NameArgument, out name))
                return;

            // Check whether tag name is valid.
            if (!name.All(character => char.IsLetterOrDigit(character) || char.IsWhiteSpace(character)))
            {
                // Reached when any character is not a letter, digit or whitespace. For example,
                // "my tag 2" passes while "my-tag" stops at the hyphen. An empty name passes,
                // because All is true when there are no characters.
                Console.WriteLine("{0} is not a valid tag name.", name);
                return;
            }

            // Obtain top-level argument value.
            var isTopLevel = args.ArgumentIsPresent(TopLevelArgument);

            // Create the tag.
            var tag = tagsRegistry.RegisterTag(name, isTopLevel);
            // A null result from RegisterTag is the only failure signal checked. The tag returned
            // otherwise is what gets printed.
            if (tag == null)
            {
                Console.WriteLine("Failed to create new tag {0}.", name);
                return;
            }

            // Output successful creation.
            Console.WriteLine("Created {0}.", tag);
        }
    }
}
