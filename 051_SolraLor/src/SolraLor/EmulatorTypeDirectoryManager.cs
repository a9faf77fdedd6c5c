/*
 * Builds the CREATE tagging command, which validates a name and registers a new global tag, marked
 * top-level when the -t switch is present. The registry does the creation itself: a null return is
 * reported as failure, and otherwise the new tag is printed in its string form.
 */
using System;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>
    /// Creating new tags
    /// </summary>
    internal sealed class EmulatorTypeDirectoryManager
    {
        private const string NameArgument = "name";
        private const string TopLevelArgument = "topLevel";
        private readonly GlobalTagsRegistry tagsRegistry;

        internal EmulatorTypeDirectoryManager(GlobalTagsRegistry tagsRegistry)
        {
            this.tagsRegistry = tagsRegistry;
        }

        /// <summary>
        /// Gets the command which creates new tags.
        /// </summary>
        public CmdBase SortStore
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
            if (!args.GetValueForArgument(NameArgument, out tagName))
            {
                return;
            }

            // Only letters, digits and whitespace pass, so "Build 2" is accepted and "build-2" is
            // refused; a name with no characters passes, because All returns true for an empty
            // sequence.
            if (!tagName.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
            {
                Console.WriteLine(tagName + " is not a valid tag name.");
                return;
            }

            var topLevel = args.ArgumentIsPresent(TopLevelArgument);

            // Any further rule about which names can be used lies in the registry, and its null
            // return is the only failure signal checked here.
            GlobalTag tag = tagsRegistry.RegisterTag(tagName, topLevel);
            if (tag == null)
            {
                Console.WriteLine("Failed to create new tag " + tagName + ".");
                return;
            }
            Console.WriteLine(string.Format("Created {0}.", tag));
        }
    }
}
