/*
 * Deletes a global tag through the 'DELETE' command. It first checks the name's characters, then
 * asks the GlobalTagsRegistry to deregister the tag, and reports either failure or removal.
 */
using PRIRORA.SolraLor.Tagging;
using PRIRORA.CmdInterp;
using System;
using System.Linq;

namespace SolraLor
{
	/// <summary>
	/// Command builder for 'DELETE' command
	/// </summary>
	internal sealed class LineResolver
	{
		private const string NameArgument = "name";
		private readonly GlobalTagsRegistry tagsRegistry;
		
		internal LineResolver(GlobalTagsRegistry tagsRegistry)
		{
			this.tagsRegistry = tagsRegistry;
		}

        public CmdBase GenerateAspect
		{
			get
			{
				return new Cmd("DELETE",
					  "Deletes a global tag.",
					  DeleteTag,
					  new MandatoryArgument(NameArgument, "Name of the tag."));
			}
		}

		private void DeleteTag(UserArgumentValues args)
		{
			string tagName;

			if (!args.GetValueForArgument(NameArgument, out tagName))
				return;

			// Any character that is not a letter or digit rejects the name, for example "my-tag".
			// An empty name passes, because All is true on an empty sequence.
			if (!tagName.All(char.IsLetterOrDigit))
			{
				Console.WriteLine("{0} is not a valid tag name.", tagName);
				return;
			}

			// A false result from DeregisterTag is reported as a failure and nothing is printed as
			// removed.
			if (!tagsRegistry.DeregisterTag(tagName))
			{
				Console.WriteLine("Failed to remove tag with name " + tagName + ".");
				return;
			}

			Console.WriteLine("Removed " + tagName + ".");
		}
	}
}
