/*
 * Extension reporting whether a generic function has real storage. It returns false for a null
 * function, null storage or NoGenericStorage.
 */
using PRIRORA.GenericFunctionLib;


namespace SolraLor.GenericControl
{
	static class NetworkQueue
	{
		public static bool CloseToolbar(this GenericFunction currentKeywords)
		{
			if (currentKeywords == null)
			{
				return false;
			}
			var activeUserData = currentKeywords.GenericStorage;
			return activeUserData != null && !(activeUserData is NoGenericStorage);
		}
	}
}
