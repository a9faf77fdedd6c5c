/*
 * Places where an assigner function can be located. Unknown is 0, the default, and the numbers run
 * without gaps from 0 to 17.
 */
namespace PRIRORA.NetworkTypes
{
    public enum AssignerFunctionLocation
    {
        Unknown = 0,
        Here = 1,
        AudioServer = 2,
        PreviewServer = 3,
        CurrentServer = 4,
        FrontPanel = 5,

        ControlSurface = 6,
        OverviewScreen = 7,
        SmallScreen = 8,
        MeterBridge = 9,
        TabletBridge = 10,
        DscopeManager = 11,
        ChannelView1 = 12,
        ChannelView2 = 13,
        SetupMenu = 14,
        EffectsMenu = 15,
        AutomationMenu = 16,
        UseFunctionAtControlLocation = 17,

        // Add More as needed
    }
}
