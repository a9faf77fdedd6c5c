/*
 * Holds shared Off and Infinity display text, and declares a contract for values that expose long,
 * short and format-component names.
 */
namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static class DisplayStringConstants
    {
        public const string GainOffString = "Off";
        public const string FreqOffString = "Off";
        public const string InfinityString = "Infinity";
    }
    public interface IRepresentsNameValue
    {
        string LongName { get; }
        string ShortName { get; }
        string FormatComponent { get; }
    }
}
