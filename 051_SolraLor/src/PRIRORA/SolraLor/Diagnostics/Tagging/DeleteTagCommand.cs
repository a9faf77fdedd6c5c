/*
 * Registers the DELETE console command, which removes a global tag by name from the imported
 * GlobalTagsRegistry. DeleteTag validates the name and then asks the registry to deregister it,
 * reporting a false result as a failure.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace PRIRORA.SolraLor.Diagnostics.Tagging
{
    [Export(typeof(TaggingCommand))]
    internal sealed class DeleteTagCommand : TaggingCommand
    {
        private const string NameArgument = "name";
        private readonly GlobalTagsRegistry tagsRegistry;

        [ImportingConstructor]
        private DeleteTagCommand([Import] GlobalTagsRegistry tagsRegistry)
        {
            this.tagsRegistry = tagsRegistry;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "DELETE",
                    "Deletes a global tag.",
                    DeleteTag,
                    new MandatoryArgument(NameArgument, "Name of the tag.")
                    );
            }
        }

        private void DeleteTag(UserArgumentValues args)
        {
            string tagName;

            // When no name is read, the command returns silently with no console output.
            if (!args.GetValueForArgument(NameArgument, out tagName))
            {
                return;
            }

            // Letters, digits and whitespace are accepted, matching what CREATE allows.
            if (!tagName.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
            {
                Console.WriteLine("{0} is not a valid tag name.", tagName);
                return;
            }

            // The registry's boolean result alone decides which message appears; the name is
            // echoed back in either case.
            if (!tagsRegistry.DeregisterTag(tagName))
            {
                Console.WriteLine("Failed to remove tag with name {0}.", tagName);
                return;
            }

            Console.WriteLine("Removed {0}.", tagName);
        }
    }
}
