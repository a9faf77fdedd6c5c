/*
 * CREATE command for the tagging level. It reads a mandatory tag name and an optional top-level
 * switch, and checks the name's characters. It then registers a global tag with the shared
 * GlobalTagsRegistry and prints the outcome on the console.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Tagging;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    [Export(typeof(TaggingCommand))]
    internal sealed class CreateTagCommand : TaggingCommand
    {
        private const string NameArgument = "name";
        private const string TopLevelArgument = "topLevel";

        private readonly GlobalTagsRegistry registry;

        [ImportingConstructor]
        private CreateTagCommand(GlobalTagsRegistry registry)
        {
            this.registry = registry;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "CREATE",
                    "Creates a global tag.",
                    Execute,
                    new MandatoryArgument(NameArgument, "Name of the tag."),
                    new SwitchArgument(
                        't',
                        TopLevelArgument,
                        "Include to indicate that the tag should be top-level."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            string tagName;
            // Stops without output if no name value is available.
            if (!args.GetValueForArgument(NameArgument, out tagName))
                return;
            // Only letters, digits and whitespace are accepted. For example, "my tag 2" passes,
            // while "my-tag" is rejected here and never reaches the registry.
            if (!tagName.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
            {
                Console.WriteLine("{0} is not a valid tag name.", tagName);
                return;
            }

            // The tag is top-level only when the -t switch is present; otherwise it is registered
            // as not top-level.
            var isTopLevel = args.ArgumentIsPresent(TopLevelArgument);

            // A null result from RegisterTag counts as failure. On success, the tag object's own
            // string form is printed rather than the typed name.
            var globalTag = registry.RegisterTag(tagName, isTopLevel);
            if (globalTag == null)
            {
                Console.WriteLine("Failed to create new tag {0}.", tagName);
                return;
            }
            Console.WriteLine("Created {0}.", globalTag);
        }
    }
}
