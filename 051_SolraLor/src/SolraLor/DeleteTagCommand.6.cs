/*
 * Implements the DELETE command of the tagging level, which checks a tag name, asks the global
 * tags registry to deregister it and prints the outcome.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
	internal sealed class DeleteTagCommand 
	{
		private const string NameArgument = "name" ;
		private readonly GlobalTagsRegistry tagsRegistry ;

		internal DeleteTagCommand (GlobalTagsRegistry tagsRegistry)
		{
			this.tagsRegistry = tagsRegistry ;
		}

		public CmdBase Command { 
			get {
				return new Cmd (
					"DELETE" , 
					"Deletes a global tag." ,
					Execute ,
					new MandatoryArgument (DeleteTagCommand.NameArgument , "Name of the tag.")
				) ;
			}
		}

		private void Execute (UserArgumentValues arguments) 
		{
			string tagName ;
			if (!arguments.GetValueForArgument (DeleteTagCommand.NameArgument , out tagName)) return ;

			// Only letters and digits pass, so a name containing a space is refused here before
			// the registry is asked.
			if (!tagName.All (char.IsLetterOrDigit)) {
				Console.WriteLine (tagName + " is not a valid tag name.") ;
				return ;
			}

			// A false result from DeregisterTag is reported as a failure.
			if (!tagsRegistry.DeregisterTag (tagName)) {
				Console.WriteLine ("Failed to remove tag with name " + tagName + ".") ;
				return ;
			}

			Console.WriteLine ("Removed " + tagName + ".") ;
		}
	}
}
