/*
 * Gives each AssignerRegularity two path labels: PathNameLabel reads windowID and
 * PathNameShortLabel reads containerHeader. Either method returns the enum identifier for a value
 * missing from its table. Both tables cover the same 22 values and are only read after type
 * initialization.
 */
using System;
using System.Collections.Generic;

using PRIRORA.UtilsLib;

using PRIRORA.Severity;

namespace PRIRORA.NetworkTypes
{
    public static class AssignerRegularityPathNameHelper
    {
        /// <summary>
        /// Dry variants take the wet label with a leading "*", so DryAux gives "*Aux". The three
        /// rack values map to an empty string, so they yield no label rather than their identifier.
        /// </summary>
        static readonly Dictionary<AssignerRegularity, String> windowID = new Dictionary<AssignerRegularity, string>()
        {
            {AssignerRegularity.InputChannel,"Ch"},
            {AssignerRegularity.DryInputChannel,"*Ch"},
            {AssignerRegularity.Aux, "Aux"},
            {AssignerRegularity.DryAux,"*Aux"},
            {AssignerRegularity.Stem,"Stem"},
            {AssignerRegularity.DryStem,"*Stem"},
            {AssignerRegularity.Master,"Master"},
            {AssignerRegularity.DryMaster,"*Master"},
            {AssignerRegularity.VCA,"VCA"},
            {AssignerRegularity.SoloChannel,"Solo Channel"},
            {AssignerRegularity.MatrixChannel,"Matrix"},
            {AssignerRegularity.TB,"TB"},
            {AssignerRegularity.TrackBus,"Track Bus"},
            {AssignerRegularity.MixMinus,"Mix Minus"},
            {AssignerRegularity.AFL,"AFL"},
            {AssignerRegularity.PFL,"PFL"},
            {AssignerRegularity.TONEBUS,"Tone Bus"},
            {AssignerRegularity.IDENTBUS,"Ident Bus"},
            {AssignerRegularity.OscGeneral,"OSC"},
            {AssignerRegularity.RackObject,""},
            {AssignerRegularity.RackRun,""},
            {AssignerRegularity.RackSlot,""},
        };

        /// <summary>
        /// Short labels are not unique: Master and MatrixChannel both give "m", so a short label
        /// cannot identify its value on its own.
        /// </summary>
        static readonly Dictionary<AssignerRegularity, String> containerHeader = new Dictionary<AssignerRegularity, string>()
        {
            {AssignerRegularity.InputChannel,"c"},
            {AssignerRegularity.DryInputChannel,"*c"},
            {AssignerRegularity.Aux, "a"},
            {AssignerRegularity.DryAux,"*a"},
            {AssignerRegularity.Stem,"s"},
            {AssignerRegularity.DryStem,"*s"},
            {AssignerRegularity.Master,"m"},
            {AssignerRegularity.DryMaster,"*m"},
            {AssignerRegularity.VCA,"v"},
            {AssignerRegularity.SoloChannel,"sc"},
            {AssignerRegularity.MatrixChannel,"m"},
            {AssignerRegularity.TB,"t"},
            {AssignerRegularity.TrackBus,"tb"},
            {AssignerRegularity.MixMinus,"mm"},
            {AssignerRegularity.AFL,"af"},
            {AssignerRegularity.PFL,"pf"},
            {AssignerRegularity.TONEBUS,"tn"},
            {AssignerRegularity.IDENTBUS,"id"},
            {AssignerRegularity.OscGeneral,"oc"},
            {AssignerRegularity.RackObject,""},
            {AssignerRegularity.RackRun,""},
            {AssignerRegularity.RackSlot,""},
        };
        // Takes in Enum and returns full display name
        public static string PathNameLabel(this AssignerRegularity regularity)
        {
            // For example, Aux gives "Aux", RackSlot gives "", and Console, which is absent from
            // windowID, gives "Console".
            return windowID.ContainsKey(regularity) ? windowID[regularity] : regularity.ToString();
        }

        // Takes in Enum and returns abbreviated display name
        public static string PathNameShortLabel(this AssignerRegularity regularity)
        {
            // For example, VCA gives "v" and DryStem gives "*s". A value missing from
            // containerHeader, such as Console, gives its identifier "Console", which is longer
            // than most short labels.
            return containerHeader.ContainsKey(regularity) ? containerHeader[regularity] : regularity.ToString();
        }
    }
}
