/*
 * Provides the DELETE command. It checks the given tag name, asks the shared GlobalTagsRegistry to
 * deregister it, and reports success or failure on the console.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>
    /// Command to delete a global tag.
    /// </summary>
    internal sealed class ToolboxActivityQueue
    {
        /// <summary>
        /// Create the DELETE command.
        /// </summary>
        /// <param name="tagsRegistry"> The registry of global tags.</param>
        internal ToolboxActivityQueue ( GlobalTagsRegistry tagsRegistry )
        {
            this.tagsRegistry = tagsRegistry;
        }
        public CmdBase BuildAssistant
        {
            get
            {
                return new Cmd (
                    "DELETE" ,
                    "Deletes a global tag." ,
                    this.OnDeleteCmd ,
                    new MandatoryArgument (
                        NameArgument ,
                        "Name of the tag." ) );
            }
        }
        private void OnDeleteCmd ( UserArgumentValues args )
        {
            string tagName;
            if ( !args.GetValueForArgument ( NameArgument , out tagName ) )
                return;

            // Only letters and digits pass, so a name containing a space or punctuation is
            // rejected before the registry is consulted. An empty name passes because All is true
            // for an empty sequence.
            if ( !( tagName.All ( char.IsLetterOrDigit ) ) )
            {
                Console.WriteLine ( tagName + " is not a valid tag name." );
                return;
            }

            // Any false result from the registry produces this one failure message, whatever the
            // cause.
            if ( !this.tagsRegistry.DeregisterTag ( tagName ) )
            {
                Console.WriteLine ( "Failed to remove tag with name " + tagName + "." );
                return;
            }

            Console.WriteLine ( "Removed " + tagName + "." );
        }

        private const string NameArgument = "name";
        private readonly GlobalTagsRegistry tagsRegistry;
    }
}
