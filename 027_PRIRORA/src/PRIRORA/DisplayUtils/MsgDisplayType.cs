/*
 * Message display kinds; UnSet is zero, so it is the enum's default value.
 */
namespace PRIRORA.DisplayUtils
{
    public enum MsgDisplayType
    {
        UnSet,
        Default,
        Warning,
        Error,
        Persistent,
        Debug,
        DebugError
    }
}
