/*
 * Implements the CREATE command of the tagging level. It checks the given name and then asks the
 * global tags registry to register it, as a top-level tag when the t switch is present. It prints
 * either the created tag or a failure message.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
	internal sealed class CreateTagCommand 
	{
		private const string NameArgument = "name" ;
		private const string TopLevelArgument = "topLevel" ;

		private readonly GlobalTagsRegistry tagsRegistry ;

		internal CreateTagCommand (GlobalTagsRegistry tagsRegistry)
		{
			this.tagsRegistry = tagsRegistry ;
		}

		public CmdBase Command {
			get {
				return new Cmd (
					"CREATE" , 
					"Creates a global tag." +
					""  , 
					Execute ,
					new MandatoryArgument (CreateTagCommand.NameArgument , "Name of the tag.") ,
					new SwitchArgument ('t' , CreateTagCommand.TopLevelArgument , "Include to indicate that the tag should be top-level.")
				) ;
			}
		}

		private void Execute (UserArgumentValues arguments) 
		{
			string name ;
			if (!arguments.GetValueForArgument (CreateTagCommand.NameArgument , out name)) return ;

			// Only letters, digits and whitespace pass: "blue 2" is accepted and "blue-2" is
			// refused at the dash. An empty name passes All trivially and goes on to the registry.
			if (!name.All (
				delegate (char character) {
					return char.IsLetterOrDigit (character) || char.IsWhiteSpace (character) ;
				}
			)) {
				Console.WriteLine (name + " is not a valid tag name.") ;
				return ;
			}

			bool topLevel = arguments.ArgumentIsPresent (CreateTagCommand.TopLevelArgument) ;
			GlobalTag tag = this.tagsRegistry.RegisterTag (name , topLevel) ;

			// RegisterTag signals a refusal by returning null.
			if (tag == null) {
				Console.WriteLine ("Failed to create new tag " + name + ".") ;
				return ;
			}

			Console.WriteLine (string.Format ("Created {0}." , tag)) ;
		}
	}
}
