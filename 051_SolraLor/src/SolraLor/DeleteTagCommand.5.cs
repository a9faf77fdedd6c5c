/*
 * Handles the DELETE console command, which removes a global tag by name from the registry. The
 * name is checked before the registry is asked. The outcome reported depends on the boolean that
 * DeregisterTag returns.
 */
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;
using static System.Char;
using static System.Console;

namespace SolraLor
{
    internal sealed class DeleteTagCommand
    {
        private const string NameArgument = "name";

        private readonly GlobalTagsRegistry tagsRegistry;

        internal DeleteTagCommand(GlobalTagsRegistry tagsRegistry)
        {
            this.tagsRegistry = tagsRegistry;
        }

        [NotNull]
        public CmdBase Command => new Cmd("DELETE", "Deletes a global tag.", Execute,
            new MandatoryArgument(NameArgument, "Name of the tag.")
        );

        private void Execute(UserArgumentValues arguments)
        {
            if (!arguments.GetValueForArgument(NameArgument,
                out string tag_name))
                return;

            // Only letters and digits are accepted here, so a name containing whitespace, such as
            // "my tag", is refused even though CREATE would accept it.
            if (!tag_name.All(IsLetterOrDigit))
            {
                WriteLine(tag_name + " is not a valid tag name.");
                return;
            }

            // A false result from DeregisterTag is the only failure signal checked here.
            if (!tagsRegistry.DeregisterTag(tag_name))
            {
                WriteLine("Failed to remove tag with name " + tag_name + ".");
                return;
            }

            WriteLine("Removed " + tag_name + ".");
        }
    }
}
