/*
 * Maps a message's runtime type to a display prefix, or to an empty string for unlisted types.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
	public static class MsgPrefix
	{
		private static readonly Dictionary<Type, string> typeMap = new Dictionary<Type, string>
		{
			{typeof (ErrorMsgEventArgs), "ERROR: " },
			{typeof (WarningMsgEventArgs), "Warning: "},
			{typeof (DebugMsgEventArgs), "Debug: "},
			{typeof (DebugErrorMsgEventArgs), "DEBUG: "},
		};

		public static string GetMsgPrefix(MsgEventArgs msg)
		{
			var prefix = string.Empty;
			string msgPrefix;
			// The lookup matches the exact type, so subclasses of listed types get no prefix.
			if (typeMap.TryGetValue(msg.GetType(), out msgPrefix)) prefix = msgPrefix;
			return prefix;
		}
	}
}
