/*
 * Handles the CREATE console command, which registers a new global tag under the given name. The
 * name must consist only of letters, digits and whitespace. The -t switch marks the tag as
 * top-level. A null result from the registry is reported as a failed creation.
 */
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;
using static System.Char;
using static System.Console;

namespace SolraLor
{
    internal sealed class CreateTagCommand
    {
        private const string NameArgument = "name";

        private const string TopLevelArgument = "topLevel";

        private readonly GlobalTagsRegistry tagsRegistry;

        internal CreateTagCommand(GlobalTagsRegistry tagsRegistry)
        {
            this.tagsRegistry = tagsRegistry;
        }

        [NotNull]
        public CmdBase Command =>
            new Cmd("CREATE", "Creates a global tag.", Execute,
                new MandatoryArgument(NameArgument, "Name of the tag."),
                new SwitchArgument('t', TopLevelArgument,
                    "Include to indicate that the tag should be top-level.")
            );

        private void Execute(UserArgumentValues arguments)
        {
            if (!arguments.GetValueForArgument(NameArgument,
                out string tag_name))
                return;

            // A name such as "my tag 2" passes this check, while "my-tag" fails because of the
            // '-'. An empty name passes, since All returns true for an empty sequence.
            if (!tag_name.All(c => IsLetterOrDigit(c) || IsWhiteSpace(c)))
            {
                WriteLine(tag_name + " is not a valid tag name.");
                return;
            }

            // The switch is a flag with no value, so whether it is present is the only thing read.
            var topLevel = arguments.ArgumentIsPresent(TopLevelArgument);
            GlobalTag tag = tagsRegistry.RegisterTag(tag_name, topLevel);
            // RegisterTag signals failure by returning null instead of throwing, so null is the
            // only failure case handled here.
            if (tag == null)
            {
                WriteLine("Failed to create new tag " + tag_name + ".");
                return;
            }

            WriteLine($"Created {tag}.");
        }
    }
}
