/*
 * Provides the DELETE tagging command, which removes a global tag by name from the imported
 * GlobalTagsRegistry once the name passes a character check. Success and failure are both written
 * to the console.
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
    internal sealed class DeleteTagCommand : TaggingCommand
    {
        #region Arguments

        private const string NameArgument = "name";

        #endregion

        private readonly GlobalTagsRegistry tagsRegistry;

        [ImportingConstructor]
        private DeleteTagCommand([Import]GlobalTagsRegistry tagsRegistry)
        {
            this.tagsRegistry = tagsRegistry;
        }

        public override CmdBase Cmd
        {
            get
            {
                // Built anew on each read, with DeleteTag bound to a single mandatory name
                // argument.
                return new Cmd("DELETE",
                    "Deletes a global tag.",
                    DeleteTag,
                    new MandatoryArgument(NameArgument, "Name of the tag."));
            }
        }

        private void DeleteTag(UserArgumentValues args)
        {
            // Obtain tag name argument value.
            string name;
            // Without a name value the command ends silently.
            if (!args.GetValueForArgument(NameArgument, out name))
                return;

            // Check whether tag name is valid.
            if(!name.All(char.IsLetterOrDigit))
            {
                // Only letters and digits pass here. "tag1" is accepted, but "tag 1" stops at the
                // space before the registry is consulted.
                Console.WriteLine("{0} is not a valid tag name.", name);
                return;
            }

            // Attempt to remove tag.
            if (!tagsRegistry.DeregisterTag(name))
            {
                // Runs when DeregisterTag returns false. The name is echoed exactly as typed.
                Console.WriteLine("Failed to remove tag with name {0}.", name);
                return;
            }

            // Output successful removal.
            Console.WriteLine("Removed {0}.", name);
        }
    }
}
