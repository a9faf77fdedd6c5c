/*
 * Defines the CREATE command for global tags. FreeCondition builds a Cmd whose handler reads the
 * mandatory name and the optional 't' switch, checks the name, and asks the shared
 * GlobalTagsRegistry to register it. Outcomes are reported only on the console; nothing is
 * returned to the caller.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>
    /// Command to create a global tag.
    /// </summary>
    internal sealed class ComponentEventArgsActivityQueue
    {
        /// <summary>
        /// Create the CREATE command.
        /// </summary>
        /// <param name="tagsRegistry"> The registry of global tags.</param>
        internal ComponentEventArgsActivityQueue ( GlobalTagsRegistry tagsRegistry )
        {
            this.tagsRegistry = tagsRegistry;
        }
        /// <summary>
        /// A new Cmd is built on each read. The argument names come from the constants below, so
        /// the handler looks up the same keys the Cmd declares.
        /// </summary>
        public CmdBase FreeCondition
        {
            get
            {
                return new Cmd (
                    "CREATE" ,
                    "Creates a global tag." ,
                    this.OnCreateCmd ,
                    new MandatoryArgument (
                        NameArgument ,
                        "Name of the tag." ) ,
                    new SwitchArgument (
                        't' ,
                        TopLevelArgument ,
                        "Include to indicate that the tag should be top-level." ) );
            }
        }
        private void OnCreateCmd ( UserArgumentValues args )
        {
            string tagName;
            if ( !args.GetValueForArgument ( NameArgument , out tagName ) )
                return;

            if ( !( tagName.All ( character => char.IsLetterOrDigit ( character ) || char.IsWhiteSpace ( character ) ) ) )
            {
                Console.WriteLine ( tagName + " is not a valid tag name." );
                return;
            }

            bool topLevel = args.ArgumentIsPresent ( TopLevelArgument );

            GlobalTag newTag = this.tagsRegistry.RegisterTag ( tagName , topLevel );
            if ( newTag == null )
            {
                Console.WriteLine ( "Failed to create new tag " + tagName + "." );
                return;
            }

            Console.WriteLine ( string.Format ( "Created {0}." , newTag ) );
        }

        private const string NameArgument = "name";
        private const string TopLevelArgument = "topLevel";
        private readonly GlobalTagsRegistry tagsRegistry;
    }
}
