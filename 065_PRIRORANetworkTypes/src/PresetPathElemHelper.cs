/*
 * Translates a preset path element into the automation sections it covers. Group elements expand
 * to several sections: Equaliser gives EQ and Filter, Dynamics gives Compressor and Gate, and
 * Fader also includes Solo. Each call builds a new array, so a caller may change the result
 * without affecting later calls.
 */
using System;

namespace PRIRORA.NetworkTypes
{
    public static class PresetPathElemHelper
    {
        public static AutoSection[] GetAutoSections(this PresetPathElem pathElem)
        {
            switch (pathElem)
            {
                case PresetPathElem.Fader:
                    return new[] {AutoSection.Fader, AutoSection.Solo};
                case PresetPathElem.Equaliser:
                    return new[] {AutoSection.EQ, AutoSection.Filter};
                case PresetPathElem.EqualiserBands:
                    return new[] {AutoSection.EQ};
                case PresetPathElem.EqualiserFilters:
                    return new[] {AutoSection.Filter};
                case PresetPathElem.Dynamics:
                    return new[] {AutoSection.Compressor, AutoSection.Gate};
                case PresetPathElem.Compressor:
                    return new[] {AutoSection.Compressor};
                case PresetPathElem.Gate:
                    return new[] {AutoSection.Gate};
                case PresetPathElem.DelayTime:
                    return new[] {AutoSection.Delay};
                case PresetPathElem.DelayFilter:
                    return new[] { AutoSection.AllPassFilter };
                case PresetPathElem.Flow:
                    // Flow covers no automation section, so callers get an empty array rather than
                    // null.
                    return new AutoSection[] {};
                case PresetPathElem.Panner:
                    return new[] {AutoSection.Panning};
                case PresetPathElem.Input:
                    return new[] {AutoSection.Input};
                case PresetPathElem.MuteGroupVca:
                    return new[] {AutoSection.VcaGrouping};
                case PresetPathElem.Inserts:
                    return new[] {AutoSection.Inserts};
                // The whole path lists thirteen sections, including Labels and Output, which no
                // single element maps to; Solo, reached only through Fader, is not among them.
                case PresetPathElem.WholePath:
                    return new[]
                    {
                        AutoSection.Input,
                        AutoSection.Labels,
                        AutoSection.Delay,
                        AutoSection.Filter,
                        AutoSection.AllPassFilter,
                        AutoSection.EQ,
                        AutoSection.Compressor,
                        AutoSection.Gate,
                        AutoSection.Inserts,
                        AutoSection.Fader,
                        AutoSection.Panning,
                        AutoSection.VcaGrouping,
                        AutoSection.Output,
                    };
                // None and any unlisted value are written to the console instead of throwing, and
                // a one-element array is returned.
                case PresetPathElem.None:
                default:
                    Console.WriteLine("PresetEnumHelper: Bad preset type: " + pathElem);
                    return new AutoSection[1];
            }
        }
    }
}
