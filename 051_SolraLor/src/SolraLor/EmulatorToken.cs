/*
 * Provides the DELETE console command, which removes a named tag from the global tags registry
 * after checking that the name contains only letters or digits, and reports the outcome on the
 * console.
 */
using PRIRORA.CmdInterp;
using System.Linq;

namespace SolraLor
{
	internal sealed class EmulatorToken
	{
		private const string NameArgument = "name";
        private readonly PRIRORA.SolraLor.Tagging.GlobalTagsRegistry tagsRegistry;

		internal EmulatorToken(PRIRORA.SolraLor.Tagging.GlobalTagsRegistry registry)
		{
			tagsRegistry = registry;
		}

		public CmdBase BatchBuildPackage
        {
			get 
			{
				return new Cmd("DELETE", "Deletes a global tag.", DeleteTag, 
					new MandatoryArgument(NameArgument, "Name of the tag."));
			}
		}

		private void DeleteTag(UserArgumentValues args)
		{
			if (!args.GetValueForArgument(NameArgument, out string nm))
			{
				return;
			}

			// char.IsLetterOrDigit accepts any Unicode letter or digit, not just ASCII ones.
			if (!nm.All(char.IsLetterOrDigit))
			{
				System.Console.WriteLine("{0} is not a valid tag name.", nm);
				return;
			}

			if (!tagsRegistry.DeregisterTag(nm))
			{
				System.Console.WriteLine("Failed to remove tag with name " + nm + ".");
				return;
			}

			System.Console.WriteLine("Removed " + nm + ".");
		}
	}
}
