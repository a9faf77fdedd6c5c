/*
 * Four character-set choices, with no behaviour of their own.
 */
namespace PRIRORA.DisplayUtils
{
    public enum CharacterSet
    {
        Numeric,
        Alphanumeric,
        Common,
        NumericOnly
    }
}
