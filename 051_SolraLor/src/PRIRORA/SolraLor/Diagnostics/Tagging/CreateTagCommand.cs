/*
 * Registers the CREATE console command, which adds a global tag to the imported
 * GlobalTagsRegistry. CreateTag reads the mandatory name and rejects any name that contains
 * characters other than letters, digits and whitespace. It then registers the tag, taking the
 * top-level flag from the optional 't' switch.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace PRIRORA.SolraLor.Diagnostics.Tagging
{
    /// <summary>
    /// Command type for creating new tags.
    /// </summary>
    [Export(typeof(TaggingCommand))]
    internal sealed class CreateTagCommand : TaggingCommand
    {
        private const string NameArgument = "name";
        private const string TopLevelArgument = "topLevel";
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
                return new Cmd(
                    "CREATE",
                    "Creates a global tag.",
                    CreateTag,
                    new MandatoryArgument(NameArgument, "Name of the tag."),
                    new SwitchArgument('t', TopLevelArgument, "Include to indicate that the tag should be top-level.")
                    );
            }
        }

        private void CreateTag(UserArgumentValues args)
        {
            string tagName;

            // A false result means no name was read, and the command returns without printing
            // anything.
            if (!args.GetValueForArgument(NameArgument, out tagName))
            {
                return;
            }

            // Every character must pass; for example, 'Tag 2' is accepted, while 'tag-2' is
            // rejected because of the hyphen.
            if (!tagName.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
            {
                Console.WriteLine("{0} is not a valid tag name.", tagName);
                return;
            }

            bool topLevel = args.ArgumentIsPresent(TopLevelArgument);
            GlobalTag tag = tagsRegistry.RegisterTag(tagName, topLevel);

            // A null tag from the registry is the only failure the command checks for; otherwise
            // the registered tag's string form is printed.
            if (tag == null)
            {
                Console.WriteLine("Failed to create new tag {0}.", tagName);
                return;
            }

            Console.WriteLine("Created {0}.", tag);
        }
    }
}
