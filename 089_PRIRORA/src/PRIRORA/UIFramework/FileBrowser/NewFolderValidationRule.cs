using System.IO;
using System.Linq;

namespace PRIRORA.UIFramework.FileBrowser
{
	/// <summary>
	///     Provides a validation rule that checks textbox input for creating a new folder satisfies the required conditions.
	/// </summary>
	/// <inheritdoc cref="PathNameValidationRule" />
	public class NewFolderValidationRule : PathNameValidationRule
	{
		#region Constructors

		/// <inheritdoc />
		public NewFolderValidationRule()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		///     Actual name validation implementation, overrides base class for new directory naming validation.
		/// </summary>
		/// <inheritdoc />
		/// <param name="newFolderName">A name for a new folder.</param>
		/// <returns>Whether input passes validation.</returns>
		protected override bool IsUniqueFileOrDirectoryName(string newFolderName)
		{
			// Without the parent contents the name is treated as not unique, so it fails
			// validation.
			if (ParentDirContents != null)
			{
				// Only directories are compared, by full path built from the parent path and the
				// new name; the comparison is ordinal and case-sensitive.
				return ParentDirContents.Where(p => p.IsDir)
										.All(p => !string.Equals
											(p.Path, Path.Combine(ParentDirectory.Path, newFolderName)));
			}

			return false;
		}

		#endregion
	}
}
