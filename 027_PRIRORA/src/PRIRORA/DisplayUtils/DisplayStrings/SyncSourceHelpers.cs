/*
 * Maps sync sources to short display labels and back again, and reports which sources carry
 * inputs.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
	public static class SyncSourceHelpers
	{
		static readonly Dictionary<SyncSource, string> displayStrings = new()
		{
			[SyncSource.Internal] = "Int",
			[SyncSource.Word] = "Word",
			[SyncSource.Aes] = "AES",
			[SyncSource.VideoPal] = "PAL",
			[SyncSource.VideoNtsc] = "NTSC",
			[SyncSource.Madi] = "MADI",
			[SyncSource.Ocp] = "OCP",
			[SyncSource.Blacklight] = "BLII/X-Light",
			[SyncSource.Dante] = "Dante Expander",
			[SyncSource.MadiOnBlacklight] = "BLII MADI",
			[SyncSource.Video] = "Video"
		};

		/// <summary>
		/// Reverse lookup built from displayStrings; ToDictionary requires every label to be
		/// distinct.
		/// </summary>
		static readonly Dictionary<string, SyncSource> syncSources = displayStrings.ToDictionary(static f => f.Value,
			static f => f.Key);

		/// <summary>
		/// A source without a label gives an empty string.
		/// </summary>
		public static string ToDisplayString(this SyncSource syncSource) => displayStrings.ContainsKey(syncSource) ? displayStrings[syncSource] : string.Empty;

		public static bool ToSyncSource(this string displayString, out SyncSource result)
		{
			// Matching is exact and case-sensitive. An unknown label returns false with result set
			// to Internal.
			if (!syncSources.ContainsKey(displayString))
			{
				result = SyncSource.Internal;
				return false;
			}
			result = syncSources[displayString];
			return true;
		}

		public static bool HasInputs(this SyncSource syncSource)
		{
			switch (syncSource)
			{
				case SyncSource.Madi:
				case SyncSource.Ocp:
				case SyncSource.Blacklight:
				case SyncSource.MadiOnBlacklight:
				case SyncSource.Video:
					return true;
				default:
					return false;
			}
		}
	}
}
