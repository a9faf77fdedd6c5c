/*
 * Backs a console CREATE command that registers a global tag. The handler reads the name, rejects
 * names containing anything other than letters, digits or whitespace, then passes the name and the
 * top-level switch to the shared tags registry and prints the outcome.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    /// <summary>
    /// Provides context-related commands for manipulating tags.
    /// </summary>
    internal sealed class ActivityLoader
    {
        const string NameArgument = "name";

        const string TopLevelArgument = "topLevel";


        private readonly GlobalTagsRegistry tagsRegistry;

        internal ActivityLoader(GlobalTagsRegistry registry)
        {
            tagsRegistry = registry;
        }


        /// <summary>
        /// Command for modifying tags.
        /// </summary>
        public CmdBase ExtractAssembly => new Cmd("CREATE",
            "Creates a global tag.",
            CreateTag,
            new MandatoryArgument(NameArgument,
                "Name of the tag."),
            new SwitchArgument('t', TopLevelArgument,
                "Include to indicate that the tag should be top-level.")
        );


        void CreateTag(UserArgumentValues arguments)
        {
            // A missing name ends the command without printing anything.
            if (!arguments.GetValueForArgument(NameArgument, out string TagName)) return;
            // All is true for an empty sequence, so an empty name passes this check.
            if (!TagName.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
            {
                Console.WriteLine(TagName + " is not a valid tag name.");
                return;
            }

            var aPresent = arguments.ArgumentIsPresent(TopLevelArgument);

            var createdTag = tagsRegistry.RegisterTag(TagName, aPresent);
            // A null result is the only failure this method checks for. On success the created
            // tag's own string form is printed.
            if (createdTag == null)
            {
                Console.WriteLine("Failed to create new tag " + TagName + ".");
                return;
            }
            Console.WriteLine(string.Format("Created {0}.", createdTag));
        }
    }
}
