using PRIRORA.GenericFunctionLib;

namespace PRIRORA.SolraLor.GenericControl
{
#pragma warning disable 1591
	static class ProcessListDirectoryManager
#pragma warning restore 1591
	{
#pragma warning disable 1591
		/// <summary>
		/// True only when the function exists and has a storage that is not a NoGenericStorage, so
		/// null input gives false rather than throwing.
		/// </summary>
		public static bool AttachComponent(this GenericFunction captionID)
#pragma warning restore 1591
		{
			return captionID != null &&
				captionID.GenericStorage != null &&
				captionID.GenericStorage is NoGenericStorage == false;
		}
	}
}
