/*
 * Builds the console command CREATE, which checks a tag name's characters and asks the global tags
 * registry to register it, top-level when the 't' switch is given.
 */
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>
    /// Command for creating global tags.
    /// </summary>
    internal sealed class CreateTagCommand
    {
        #region Command names

        /// <summary>
        /// Give the new tag a name.
        /// </summary>
        private const string NameArgument = "name";

        /// <summary>
        /// Indicate that this tag is a top level tag.
        /// </summary>
        private const string TopLevelSwitch = "topLevel";

        #endregion

        private readonly GlobalTagsRegistry registry;

        internal CreateTagCommand(GlobalTagsRegistry registry)
        {
            this.registry = registry;
        }

        public CmdBase Command
        {
            get
            {
                return new Cmd("CREATE",
                             "Creates a global tag.",
                             Execute,
                             new MandatoryArgument(NameArgument, "Name of the tag."),
                             new SwitchArgument('t', TopLevelSwitch, "Include to indicate that the tag should be top-level."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            string tagName;
            // If no name can be read, the command returns without printing anything.
            if(!args.GetValueForArgument(NameArgument, out tagName))
            {
                return;
            }

            // Only letters, digits and whitespace are accepted: "Site A" passes, "Site-A" is
            // rejected. An empty name passes too, because All is true for an empty sequence.
            if(!tagName.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
            {
                System.Console.WriteLine(tagName + " is not a valid tag name.");
                return;
            }

            // The switch takes no value; its presence alone makes the tag top-level.
            var isTopLevel = args.ArgumentIsPresent(TopLevelSwitch);
            var tag = registry.RegisterTag(tagName, isTopLevel);
            // A null tag means the registry refused to create it; otherwise the tag's own string
            // form is printed.
            if(tag == null)
            {
                System.Console.WriteLine("Failed to create new tag " + tagName + ".");
            }else{
                System.Console.WriteLine(string.Format("Created {0}.", tag));
            }
        }
    }
}
