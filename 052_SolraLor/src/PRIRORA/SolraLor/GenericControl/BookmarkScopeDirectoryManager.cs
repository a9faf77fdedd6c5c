/*
 * Passes the given PackageHelperDirectoryManager straight to its base, an integer
 * ParameterController, and adds nothing else.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.GenericControl
{
#pragma warning disable 1591
	internal class BookmarkScopeDirectoryManager :
#pragma warning restore 1591
		ParameterController<int>
	{
		public BookmarkScopeDirectoryManager(PackageHelperDirectoryManager captionID) :
			base (captionID)
		{
		}
	}

}
