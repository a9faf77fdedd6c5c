/*
 * Implements the tagging DELETE command, exported through MEF as a TaggingCommand with the
 * GlobalTagsRegistry injected. The handler reads the mandatory name and applies the same character
 * check as CREATE. It then asks the registry to deregister the tag and reports the outcome from
 * the boolean result.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Tagging;

namespace PRIRORA.SolraLor
{
    [Export(typeof(TaggingCommand))]
    internal sealed class DeleteTagCommand : TaggingCommand
    {
        private const string NameArgument = "name";

        private readonly PRIRORA.SolraLor.Tagging.GlobalTagsRegistry _registry;

        [ImportingConstructor]
        private DeleteTagCommand([Import]PRIRORA.SolraLor.Tagging.GlobalTagsRegistry registry)
        {
            _registry = registry;
        }

        public override CmdBase Cmd => new Cmd("DELETE", "Deletes a global tag.", Execute,
                          new MandatoryArgument(NameArgument, "Name of the tag."));


        private void Execute(UserArgumentValues args)
        {
            string a;

            // A missing name value ends the command silently.
            if (!args.GetValueForArgument(NameArgument, out a))
                return;

            // Only letters, digits and whitespace are accepted here, matching what CREATE
            // allows.
            if (!a.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
            {
                Console.WriteLine("{0} is not a valid tag name.", a);
                return;
            }

            // A false result from DeregisterTag is the only failure signal checked.
            if(!_registry.DeregisterTag(a))
            {
                Console.WriteLine("Failed to remove tag with name {0}.", a);
                return;
            }

            // This echoes the user's input rather than a tag object returned by the registry.
            Console.WriteLine("Removed {0}.", a);
        }
    }
}
