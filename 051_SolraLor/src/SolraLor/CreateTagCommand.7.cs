/*
 * Defines the CREATE console command. It checks a tag name and registers it in the shared registry
 * as a global tag, top-level if the switch is given, then prints the outcome.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Tagging;
using System;
using System.Linq;

namespace SolraLor
{
	internal sealed class CreateTagCommand
	{
		internal CreateTagCommand( GlobalTagsRegistry registry )
		{
			this.registry	= registry;
		}

		public CmdBase Command
		=> new Cmd( "CREATE", "Creates a global tag.", Execute, new MandatoryArgument(NameParameter, "Name of the tag."), new SwitchArgument('t', IsTopLevelParameter, "Include to indicate that the tag should be top-level.") );

		private void Execute( UserArgumentValues args )
		{
			if( args.GetValueForArgument(NameParameter, out string name) )
			{
				// Only letters, digits and whitespace pass, so "red 2" is accepted while "red-2"
				// is rejected with a message.
				if( !name.All( (c) => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) ) )
				{
					Console.WriteLine( $"{name} is not a valid tag name." );
					return;
				}

				var isTopLevel	= args.ArgumentIsPresent( IsTopLevelParameter );
				// A null tag means the registry refused the name.
				var tag		= registry.RegisterTag( name, isTopLevel );
				if( tag != null )
				{
					Console.WriteLine( $"Created {tag}." );
				}
				else
				{
					Console.WriteLine( $"Failed to create new tag {name}." );
				}
			}
		}

		////////////////////////////

		private const string		NameParameter		= "name";
		private const string		IsTopLevelParameter	= "topLevel";

		////////////////////////////

		private readonly GlobalTagsRegistry	registry;
	}
}
