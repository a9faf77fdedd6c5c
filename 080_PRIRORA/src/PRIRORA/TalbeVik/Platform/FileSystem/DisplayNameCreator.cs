using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
	/// <summary>
	/// Base class for making Window and Mac specific "DisplayName" string creation method.
	/// </summary>
	public abstract class DisplayNameCreator
	{
		public abstract void MakeDisplayName( DirItem di );

		/// <summary>
		/// A negative extnIndex means no extension: the whole name is kept and the extension is
		/// empty.
		/// </summary>
		protected void SetNameAndExtension( DirItem di, int extnIndex )
		{
			// set file extension
			if ( di.IsDirectoryType )
			{
				// Directories only get an empty extension; ItemNameWithoutExtension is left as it
				// was.
				di.FileExtension = "";
			}
			else
			{
				if ( extnIndex < 0 )
				{
					extnIndex = di.ItemName.Length;
				}

				di.ItemNameWithoutExtension = di.ItemName.Substring( 0, extnIndex );
				di.FileExtension = di.ItemName.Substring( extnIndex );
			}
		}
	}
}
