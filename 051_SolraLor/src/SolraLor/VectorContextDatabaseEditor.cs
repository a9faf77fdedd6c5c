namespace SolraLor
{
	using PRIRORA.SolraLor.Tagging;
	using System;
	using System.Linq;

	/// <summary>
	/// Exposes commands that allow creation of metadata tags that are detached from the namespace.
	/// </summary>
	internal sealed class VectorContextDatabaseEditor
	{
		/// <summary>
		/// Create a new <see cref="VectorContextDatabaseEditor"/> instance.
		/// </summary>
		/// <param name="globalTagsRegistry">The registry for global tags.</param>
		internal VectorContextDatabaseEditor(GlobalTagsRegistry globalTagsRegistry)
		{
			_globalTagsRegistry = globalTagsRegistry;
		}

		#region Commands

		/// <summary>
		/// Obtain an object that can be added to a command level and exposes commands for creating
		/// metadata tags.
		/// </summary>
		public PRIRORA.CmdInterp.CmdBase InsertXmlFile
		{
			get
			{
				return new PRIRORA.CmdInterp.Cmd("CREATE", "Creates a global tag.",
					BatchBuildMemory, new PRIRORA.CmdInterp.MandatoryArgument(NameArgumentName, "Name of the tag."),
					new PRIRORA.CmdInterp.SwitchArgument(TopLevelSwitch, TopLevelArgumentName, "Include to indicate that the tag should be top-level."));
			}
		}

		#endregion

		#region Command Delegates

		/// <summary>
		/// Create a global tag.
		/// </summary>
		void BatchBuildMemory(PRIRORA.CmdInterp.UserArgumentValues results)
		{
			string tagName;
			if (!results.GetValueForArgument(NameArgumentName, out tagName))
				return;

			// We expect the tag name to be entirely alphanumeric and whitespace.

			if (!tagName.All((c) => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
			{
				Console.WriteLine(tagName + " is not a valid tag name.");
				return;
			}

			// The switch is looked up by its long name; the 't' character is only the short form
			// given at registration.
			bool topLevel = results.ArgumentIsPresent(TopLevelArgumentName);

			GlobalTag tag = _globalTagsRegistry.RegisterTag(tagName, topLevel);
			// A null result is the only failure signal checked; the registry decides whether a
			// duplicate name counts as a failure.
			if (tag == null)
			{
				Console.WriteLine("Failed to create new tag " + tagName + ".");
				return;
			}

			// The tag's own string form is printed, so the message shows whatever its ToString
			// returns.
			Console.WriteLine(string.Format("Created {0}.", tag));
		}

		#endregion

		#region Constants

		private const string NameArgumentName = "name";
		private const char TopLevelSwitch = 't';
		private const string TopLevelArgumentName = "topLevel";

		#endregion

		#region Instance State

		private readonly GlobalTagsRegistry _globalTagsRegistry;

		#endregion
	}
}
