using System;
using System.IO;
using System.Linq;

namespace PRIRORA.UIFramework.FileBrowser
{
	/// <summary>
	///     Provides a validation rule that checks textbox input for renaming a node satisfies the required conditions.
	/// </summary>
	/// <inheritdoc cref="PathNameValidationRule" />
	public class RenameValidationRule : PathNameValidationRule
	{
		#region Constructors

		/// <inheritdoc />
		public RenameValidationRule()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		///     Compare a new name against that of the selected fsnode and existing directory node names.
		/// </summary>
		/// <param name="newName">A name for the selected file or directory.</param>
		/// <returns>Whether input passes validation.</returns>
		protected override bool IsUniqueFileOrDirectoryName(string newName)
		{
			// Without the parent contents or a selected node, the new name is rejected.
			if (ParentDirContents == null || CurrentCheckedNode == null)
			{
				return false;
			}

			// The current extension is added to the new name, so users type the name without it.
			// Any item of either kind at that path, including the node itself when the name is
			// unchanged, fails validation.
			foreach (var parentDirContentVm in ParentDirContents.Where(parentDirContentVm =>
				parentDirContentVm.Path.Equals(Path.Combine(ParentDirectory.Path,
					newName + CurrentCheckedNode.FileExtension))))
			{
				return false;
			}

			return true;
		}

		#endregion
	}
}
