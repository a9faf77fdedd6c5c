/*
 * Translates AssignerRegularity values to display names and back. Two static tables hold full
 * names and, for eleven channel-like values, shorter names. A value missing from a table falls
 * back to its full name or to its enum identifier. The static constructor runs every enum value
 * through FullDisplayName and ShorterFullDisplayName to build byName, so both forms of a name
 * parse back to the same value. GetRegularity reads only byName, which is filled once at type
 * initialization and not changed afterwards.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.DisplayUtils
{
    // Builds a dictionary to cross-reference the display string to the enumeration type
    public static class AssignerRegularityNamesHelper
    {
        // Dictionary holding Enum and associated display name
        static readonly Dictionary<NetworkTypes.AssignerRegularity, string> base2FullName = new Dictionary<NetworkTypes.AssignerRegularity, string>()
        {
            {NetworkTypes.AssignerRegularity.NotSet, "Not Set" },
            {NetworkTypes.AssignerRegularity.Strip, "Strip" },
            {NetworkTypes.AssignerRegularity.FaderTile, "Fader Tile" },
            {NetworkTypes.AssignerRegularity.CS, "Control Surface" },

            {NetworkTypes.AssignerRegularity.Console, "Console" },
            {NetworkTypes.AssignerRegularity.InputChannel, "Input Channel" },
            {NetworkTypes.AssignerRegularity.DryInputChannel, "Dry Input Channel" },
            {NetworkTypes.AssignerRegularity.Aux, "Aux" },
            {NetworkTypes.AssignerRegularity.DryAux, "Dry Aux" },
            {NetworkTypes.AssignerRegularity.Stem, "Stem" },
            {NetworkTypes.AssignerRegularity.DryStem, "Dry Stem" },
            {NetworkTypes.AssignerRegularity.Master, "Master" },
            {NetworkTypes.AssignerRegularity.DryMaster, "Dry Master" },
            {NetworkTypes.AssignerRegularity.RackObject, "Rack Object"},
            {NetworkTypes.AssignerRegularity.RackSlot, "Rack Slot"},
            {NetworkTypes.AssignerRegularity.Rack, "Rack"},
            {NetworkTypes.AssignerRegularity.RackMeter, "Rack Meter"},
            {NetworkTypes.AssignerRegularity.VCA, "VCA" },
            {NetworkTypes.AssignerRegularity.SoloBus, "Solo Bus" }, 
            {NetworkTypes.AssignerRegularity.SoloChannel, "Solo Channel" },
            {NetworkTypes.AssignerRegularity.MatrixChannel, "Matrix Channel" },
            {NetworkTypes.AssignerRegularity.MatrixBus, "Matrix" },
            {NetworkTypes.AssignerRegularity.TB, "Talkback Channel"},
            {NetworkTypes.AssignerRegularity.TrackBus, "Track Bus" },
            {NetworkTypes.AssignerRegularity.MixMinus, "Mix Minus" },
            {NetworkTypes.AssignerRegularity.AFL, "AFL" },
            {NetworkTypes.AssignerRegularity.PFL, "PFL" },
            {NetworkTypes.AssignerRegularity.TONEBUS, "Tone Bus" },
            {NetworkTypes.AssignerRegularity.IDENTBUS, "Ident Bus" },
            {NetworkTypes.AssignerRegularity.AutoMixGroup, "Auto Mix Group"},
            {NetworkTypes.AssignerRegularity.LocalCS, "Local Control Surface" },
            {NetworkTypes.AssignerRegularity.RCS, "Remote Control Surface" },
            {NetworkTypes.AssignerRegularity.DAW, "DAW" },
            {NetworkTypes.AssignerRegularity.DAWChannel, "DAW Channel" },

            {NetworkTypes.AssignerRegularity.TBGroup, "TB Group" },

            {NetworkTypes.AssignerRegularity.OscGeneral, "OSC Path" },

            {NetworkTypes.AssignerRegularity.OscInputChannel, "OCP Input Channel" },
            {NetworkTypes.AssignerRegularity.OscDryInputChannel, "OCP Dry Input Channel" },
            {NetworkTypes.AssignerRegularity.OscAux, "OCP Aux" },
            {NetworkTypes.AssignerRegularity.OscDryAux, "OCP Dry Aux" },
            {NetworkTypes.AssignerRegularity.OscStem, "OCP Stem" },
            {NetworkTypes.AssignerRegularity.OscDryStem, "OCP Dry Stem" },
            {NetworkTypes.AssignerRegularity.OscMaster, "OCP Master" },
            {NetworkTypes.AssignerRegularity.OscDryMaster, "OCP Dry Master" },
            {NetworkTypes.AssignerRegularity.OscSoloChannel, "OCP Solo Channel" },
            {NetworkTypes.AssignerRegularity.OscMatrixChannel, "OCP Matrix Channel" },
            {NetworkTypes.AssignerRegularity.OscTB, "OCP Talkback Channel" },
            {NetworkTypes.AssignerRegularity.OscTrackBus, "OCP Track Bus" },
            {NetworkTypes.AssignerRegularity.OscMixMinus, "OCP Mix Minus" },
            {NetworkTypes.AssignerRegularity.OscAFL, "OCP AFL" },
            {NetworkTypes.AssignerRegularity.OscPFL, "OCP PFL" },
            {NetworkTypes.AssignerRegularity.OscTONEBUS, "OCP Tone Bus" },
            {NetworkTypes.AssignerRegularity.OscIDENTBUS, "OCP Ident Bus" },
        };

        // Dictionary holding Enum and associated shorter display name
        static readonly Dictionary<NetworkTypes.AssignerRegularity, string> base2ShorterName = new Dictionary<NetworkTypes.AssignerRegularity, string>()
        {
            {NetworkTypes.AssignerRegularity.InputChannel, "Channel" },
            {NetworkTypes.AssignerRegularity.DryInputChannel, "Dry Channel" },
            {NetworkTypes.AssignerRegularity.SoloChannel, "Solo Chan" },
            {NetworkTypes.AssignerRegularity.MatrixChannel, "Matrix Chan" },
            {NetworkTypes.AssignerRegularity.TB, "Talkback Chan"},
            {NetworkTypes.AssignerRegularity.DAWChannel, "DAW Chan" },

            {NetworkTypes.AssignerRegularity.OscInputChannel, "OCP Channel" },
            {NetworkTypes.AssignerRegularity.OscDryInputChannel, "OCP Dry Channel" },
            {NetworkTypes.AssignerRegularity.OscSoloChannel, "OCP Solo Chan" },
            {NetworkTypes.AssignerRegularity.OscMatrixChannel, "OCP Matrix Chan" },
            {NetworkTypes.AssignerRegularity.OscTB, "OCP Talkback Chan" },
        };

        // Reverse lookup of full and shorter display names to Enum
        static readonly Dictionary<string, NetworkTypes.AssignerRegularity> byName;

        /// <summary>
        /// Static field initializers run before this body, so base2FullName and base2ShorterName
        /// are already filled when the extension methods are called below. byName is assigned only
        /// after the whole map is built.
        /// </summary>
        static AssignerRegularityNamesHelper()
        {
            // Build dictionary of display name -> Enum
            var dictionary = new Dictionary<string, NetworkTypes.AssignerRegularity>();
            // Walking every defined enum value, rather than the table keys, also gives values
            // absent from base2FullName a reverse entry, under their identifier text.
            foreach (var regularity in (NetworkTypes.AssignerRegularity[]) Enum.GetValues(typeof (NetworkTypes.AssignerRegularity)))
            {
                {
                    // Names are claimed in enum order, full name then shorter name for each value,
                    // so on any clash the value met earlier keeps the key. For example,
                    // InputChannel adds "Input Channel" and then "Channel", and both later parse
                    // back to InputChannel.
                    var oldName = regularity.FullDisplayName();
                    // On a duplicate the assert is raised and the name is not added, so the string
                    // keeps pointing at the earlier value and the later value cannot be found by
                    // it.
                    if (dictionary.ContainsKey(oldName)) UtilsLib.PriroraAssert.Assert(false, "AssignerRegularityNamesHelper duplicate name " + oldName + " when building reverse lookup");
                    else dictionary.Add(oldName, regularity);
                }

                var shorterName = regularity.ShorterFullDisplayName();
                // A value without an entry in base2ShorterName, such as Aux, gets its full name
                // back here. Skipping it avoids adding the same key twice and tripping the
                // duplicate assert for every such value.
                if (shorterName == regularity.FullDisplayName()) continue;

                // A shorter name that matches any name already added is refused the same way,
                // leaving the earlier mapping in place.
                if (dictionary.ContainsKey(shorterName)) UtilsLib.PriroraAssert.Assert(false, "AssignerRegularityNamesHelper duplicate name " + shorterName + " when adding shorter name to reverse lookup");
                else dictionary.Add(shorterName, regularity);
            }

            // The finished map is stored once; nothing later adds to it or removes from it.
            byName = dictionary;
        }

        // Takes in Enum and returns full display name
        public static string FullDisplayName(this NetworkTypes.AssignerRegularity regularity)
        {
            // Uses two lookups, ContainsKey and then the indexer. A value with no entry returns
            // its enum identifier, so RackRun, which is not listed here, returns "RackRun".
            return base2FullName.ContainsKey(regularity) ? base2FullName[regularity] : regularity.ToString();
        }

        // Takes in Enum and returns abbreviated display name
        public static string ShorterFullDisplayName(this NetworkTypes.AssignerRegularity regularity)
        {
            string name;
            // Only the eleven values in base2ShorterName have an abbreviation; for example, TB
            // gives "Talkback Chan" instead of "Talkback Channel".
            if (base2ShorterName.TryGetValue(regularity, out name))
            {
                return name;
            }
            // Falling back to the full name lets the static constructor detect a missing
            // abbreviation by comparing the two strings.
            return regularity.FullDisplayName();
        }

        // Takes in display name and returns Enum
        public static NetworkTypes.AssignerRegularity GetRegularity(this string displayName)
        {
            // The dictionary uses default string comparison, so matching is exact and
            // case-sensitive: "Channel" gives InputChannel, but "channel" is not found. NotSet is
            // the fallback for names not in byName, which also makes it the result for "Not Set".
            return UtilsLib.DictionaryHelperFunctions.TryGetValueOrDefault(byName, displayName, NetworkTypes.AssignerRegularity.NotSet);
        }
    }
}
