/*
 * Decides which channel modes are offered and converts between modes and their format name plus
 * leg count. The two attributes mark enum entries that need top or side speakers. The static
 * constructor reads them, keeps in ValidChannelModes only the modes whose needs Options allows,
 * and records every mode under its format name and leg count. GetFormatId and GetNumLegs supply
 * that pair, and GetChannelMode looks it up in reverse, returning None and tracing an error when
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.DisplayUtils
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HasTopSpeakersAttribute : Attribute
    {
        /// <summary>
        /// The default of true means a bare HasTopSpeakers attribute marks a mode; passing false
        /// leaves the mode offered regardless of Options.
        /// </summary>
        public HasTopSpeakersAttribute(bool hasTopSpeakers = true)
        {
            HasTopSpeakers = hasTopSpeakers;
        }

        public bool HasTopSpeakers { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HasSideSpeakersAttribute : Attribute
    {
        public HasSideSpeakersAttribute(bool hasSideSpeakers = true)
        {
            HasSideSpeakers = hasSideSpeakers;
        }

        public bool HasSideSpeakers { get; }
    }


    public static class ChannelModesUtilities
    {
        static readonly SeverityTraceSource Diag = new SeverityTraceSource("ChannelModesUtilities");

        /// <summary>
        /// Filled once by the static constructor in enum order, so changes to Options after type
        /// initialization do not change which modes are valid.
        /// </summary>
        static readonly List<ChannelModes> availableModes;
        /// <summary>
        /// Keyed by format name and leg count. The wide modes and None have no FormatId and are
        /// keyed with an empty name, for example EightWide as ("", 8).
        /// </summary>
        static readonly Dictionary<Tuple<string, int>, ChannelModes> channelNameAndSpeakerCountMap = new Dictionary<Tuple<string, int>, ChannelModes>();

        static ChannelModesUtilities()
        {
            // Work out what options are currently available, and which aren't.
            // If something is added, then it should get listed here by default.
            // If it is listed as expecting Top or Side speakers, then we need to check if the options are available.

            var topSpeakersHide = new HashSet<ChannelModes>(
                AttributeHelpers.GetFromEnumEntries<ChannelModes, HasTopSpeakersAttribute>().
                    Where(x => x.Value != null).
                    Where(x => x.Value.HasTopSpeakers).
                    Select(x => x.Key));

            var sideSpeakersHide = new HashSet<ChannelModes>(
                AttributeHelpers.GetFromEnumEntries<ChannelModes, HasSideSpeakersAttribute>().
                    Where(x => x.Value != null).
                    Where(x => x.Value.HasSideSpeakers).
                    Select(x => x.Key));

            availableModes = new List<ChannelModes>();
            
            foreach (ChannelModes mode in (ChannelModes[])Enum.GetValues(typeof(ChannelModes)))
            {
                FormatId id = ChannelModesUtilities.GetFormatId(mode);
                string channelModeName = (id != null) ? id.Name : string.Empty;
                int channelSpeakerCount = ChannelModesUtilities.GetNumLegs(mode);
                
                // Add throws on a repeated key, which would fail type initialization. A new mode
                // therefore needs a unique name and count pair; one that reaches the default in
                // GetNumLegs gets ("", 0), the key None already holds.
                channelNameAndSpeakerCountMap.Add(new Tuple<string, int>(channelModeName, channelSpeakerCount), mode);

                // Both checks must pass, so SevenOneTwo, marked for top and side speakers, is
                // offered only when Options supports both.
                if ( !topSpeakersHide.Contains(mode) || Options.Options.SupportsTopSpeakers )
                {
                    if ( !sideSpeakersHide.Contains(mode) || Options.Options.SupportsSideSpeakers )
                    {
                        availableModes.Add(mode);
                    }
                }

            }
        }

        public static IReadOnlyList<ChannelModes> ValidChannelModes { get { return availableModes; } }

        /// <summary>
        /// Returns a new FormatId on each call, whose count is the number of speaker legs; for
        /// example, 5.1 gives 6 and 7.1.4 gives 12. None and the wide modes return null.
        /// </summary>
        public static FormatId GetFormatId(ChannelModes channelMode)
        {
            switch (channelMode)
            {
                case ChannelModes.Mono: return new FormatId("Mono", 1);
                case ChannelModes.Stereo: return new FormatId("Stereo", 2);
                case ChannelModes.LCR: return new FormatId("LCR", 3);
                case ChannelModes.FourNought: return new FormatId("4.0", 4);
                case ChannelModes.FiveOne: return new FormatId("5.1", 6);
                case ChannelModes.SevenOne: return new FormatId("7.1", 8);
                case ChannelModes.FiveOneTwo: return new FormatId("5.1.2", 8);
                case ChannelModes.FiveOneFour: return new FormatId("5.1.4", 10);
                case ChannelModes.SevenOneTwo: return new FormatId("7.1.2", 10);
                case ChannelModes.SevenOneFour: return new FormatId("7.1.4", 12);
                case ChannelModes.FourZeroFour: return new FormatId("4.0.4", 8);

                default: return null;
            }
        }

        /// <summary>
        /// The FormatId count wins when there is one, so FiveOneFour gives 10, while SixteenWide
        /// falls through to the switch and gives 16.
        /// </summary>
        public static int GetNumLegs(ChannelModes channelMode)
        {
            var id = ChannelModesUtilities.GetFormatId(channelMode);

            if (id != null)
                return id.NumComponents;

            switch (channelMode)
            {
                case ChannelModes.None:         return 0;   
                case ChannelModes.FourWide:     return 4;
                case ChannelModes.EightWide:    return 8;
                case ChannelModes.TwelveWide:   return 12;
                case ChannelModes.SixteenWide:  return 16;
                case ChannelModes.TwentyfourWide: return 24;
                
                // An unlisted mode is traced as an error and counted as 0 legs rather than
                // throwing.
                default: Diag.TraceEvent(TraceEventType.Error, 0, "GetNumLegs() passed unknown ChannelModes entry {0}", channelMode); return 0;
            }
        }

        public static string GetChannelModeDescription(ChannelModes mode)
        {
            return mode.ToDescription();
        }

        /// <summary>
        /// Returns the best ChannelModes matching that format name and number of legs
        /// </summary>
        public static ChannelModes GetChannelMode(string formatName, int numLegs)
        {
            ChannelModes mode;

            // A null name is treated as empty, so wide modes can be found by count alone: (null,
            // 8) gives EightWide, while ("7.1", 8) gives SevenOne and ("5.1", 8) gives None. The
            // map holds every mode, including ones missing from ValidChannelModes.
            if (!channelNameAndSpeakerCountMap.TryGetValue(
                new Tuple<string, int>(formatName ?? string.Empty, numLegs),
                out mode))
            {
                mode = ChannelModes.None;
                Diag.TraceEvent(TraceEventType.Error, 0, "Failed to find ChannelModes for \"{0}\", {1}", formatName, numLegs);
            }

            return mode;
        }
    }
}
