/*
 * Implements the tagging CREATE command. MEF exports it as a TaggingCommand and injects the
 * GlobalTagsRegistry through the private importing constructor. Its handler reads the mandatory
 * name and the optional 't' switch, checks the name's characters, and asks the registry to
 * register the tag. The outcome is printed to the console.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Tagging;
using PRIRORA.SolraLor.Tagging;

namespace PRIRORA.SolraLor
{
    [Export(typeof(TaggingCommand))]
    internal sealed class CreateTagCommand : TaggingCommand
    {
        /// <summary>
        /// These keys both declare the Cmd arguments and read them back in Execute, so the two uses
        /// must match.
        /// </summary>
        private const string NameArgument = "name";
        private const string TopLevelArgument = "topLevel";

        private readonly GlobalTagsRegistry _registry;

        [ImportingConstructor]
        private CreateTagCommand(GlobalTagsRegistry registry)
        {
            _registry = registry;
        }

        /// <summary>
        /// The property is expression-bodied, so every read builds a new Cmd instance.
        /// </summary>
        public override CmdBase Cmd => new Cmd("CREATE", "Creates a global tag.", Execute,
                          new MandatoryArgument(NameArgument, "Name of the tag."),
                          new SwitchArgument('t', TopLevelArgument, "Include to indicate that the tag should be top-level."));


        private void Execute(UserArgumentValues args)
        {
            string a;

            // When no name value comes back, the handler returns without printing anything.
            if (!args.GetValueForArgument(NameArgument, out a))
                return;

            // For example, "my tag 2" passes and "my-tag" fails, because '-' is neither a letter,
            // a digit nor whitespace; an empty name passes, since All is true for an empty
            // sequence.
            if (!a.All(x => char.IsLetterOrDigit(x) || char.IsWhiteSpace(x)))
            {
                Console.WriteLine("{0} is not a valid tag name.", a);
                return;
            }

            // This is true only when the switch is given, and it becomes the top-level flag passed
            // to RegisterTag.
            bool b = args.ArgumentIsPresent(TopLevelArgument);

            var tag = _registry.RegisterTag(a, b);

            // A null result from RegisterTag is the only failure signal; otherwise the returned
            // tag's string form is printed.
            if(tag == null)
            {
                Console.WriteLine("Failed to create new tag {0}.", a);
                return;
            }

            Console.WriteLine("Created {0}.", tag);
        }
    }
}
