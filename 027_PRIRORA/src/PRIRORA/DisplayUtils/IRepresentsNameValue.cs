/*
 * Exposes long and short display names plus a format component.
 */
namespace PRIRORA.DisplayUtils
{
    public interface IRepresentsNameValue
    {
        string LongName { get; }
        string ShortName { get; }
        string FormatComponent { get; }
    }
}
