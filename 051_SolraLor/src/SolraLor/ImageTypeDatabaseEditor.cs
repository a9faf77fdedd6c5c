namespace SolraLor
{
	using PRIRORA.SolraLor.Tagging;
	using System;
	using System.Linq;

	/// <summary>
	/// Exposes commands that delete metadata tags.
	/// </summary>
	internal sealed class ImageTypeDatabaseEditor
	{
		/// <summary>
		/// Create a new <see cref="ImageTypeDatabaseEditor"/> instance.
		/// </summary>
		/// <param name="globalTagsRegistry">The global tags registry</param>
		internal ImageTypeDatabaseEditor(GlobalTagsRegistry globalTagsRegistry)
		{
			_globalTagsRegistry = globalTagsRegistry;
		}

		#region Commands

		/// <summary>
		/// Obtain an object that can be added to a command level and exposes commands for deleting
		/// metadata tags.
		/// </summary>
		public PRIRORA.CmdInterp.CmdBase EnableQueue
		{
			get
			{
				return new PRIRORA.CmdInterp.Cmd("DELETE", "Deletes a global tag.",
					InsertXmlFile, new PRIRORA.CmdInterp.MandatoryArgument(NameArgumentName, "Name of the tag."));
			}
		}

		#endregion

		#region Command Delegates

		/// <summary>
		/// Delete a global tag.
		/// </summary>
		void InsertXmlFile(PRIRORA.CmdInterp.UserArgumentValues results)
		{
			string tagName;
			if (!results.GetValueForArgument(NameArgumentName, out tagName))
				return;

			// We expect the tag name to be entirely alphanumeric.

			if (!tagName.All(char.IsLetterOrDigit))
			{
				Console.WriteLine(tagName + " is not a valid tag name.");
				return;
			}

			// False covers both an unknown name and a refused removal; the two cases are not told
			// apart.
			if (!_globalTagsRegistry.DeregisterTag(tagName))
			{
				Console.WriteLine("Failed to remove tag with name " + tagName + ".");
				return;
			}

			Console.WriteLine("Removed " + tagName + ".");
		}

		#endregion

		#region Constants

		private const string NameArgumentName = "name";

		#endregion

		#region Instance State

		private readonly GlobalTagsRegistry _globalTagsRegistry;

		#endregion
	}
}
