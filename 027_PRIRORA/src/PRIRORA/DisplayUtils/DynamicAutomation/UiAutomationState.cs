/*
 * Six UI automation states, from Off through write and protect modes.
 */
namespace PRIRORA.DisplayUtils.DynamicAutomation
{
    public enum UiAutomationState
    {
        Off,
        ReadyToWrite,
        InWrite,
        Protect,
        Safe,
        ProtectWithBlockedWrites
    }
}
