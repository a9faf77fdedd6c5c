/*
 * DELETE command for the tagging level. It takes a tag name, checks that the name contains only
 * letters and digits, and asks the GlobalTagsRegistry to deregister it, reporting success or
 * failure on the console.
 */
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Tagging;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    [Export(typeof(TaggingCommand))]
    internal sealed class DeleteTagCommand : TaggingCommand
    {
        private const string NameArgument = "name";
        private readonly GlobalTagsRegistry registry;

        [ImportingConstructor]
        private DeleteTagCommand([Import] GlobalTagsRegistry registry)
        {
            this.registry = registry;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "DELETE",
                    "Deletes a global tag.",
                    Execute,
                    new MandatoryArgument(NameArgument, "Name of the tag."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            string tagName;
            if (!args.GetValueForArgument(NameArgument, out tagName))
                return;
            // Every character must be a letter or digit. For example, "tag1" passes, while "tag 1"
            // or "tag-1" is rejected with a message and the registry is not called.
            if (!tagName.All(char.IsLetterOrDigit))
            {
                System.Console.WriteLine("{0} is not a valid tag name.", tagName);
                return;
            }
            // If DeregisterTag returns false, the command prints a failure message and skips the
            // success message.
            if (!registry.DeregisterTag(tagName))
            {
                System.Console.WriteLine("Failed to remove tag with name {0}.", tagName);
                return;
            }
            System.Console.WriteLine("Removed {0}.", tagName);
        }
    }
}
