/*
 * Places for an assigner control. The numbers differ from AssignerFunctionLocation (FrontPanel is
 * 3 here but 5 there), so values cannot be cast between the two.
 */
namespace PRIRORA.NetworkTypes
{
    public enum AssignerControlLocation
    {
        Unknown = 0,
        Here = 1,
        AudioServer = 2,
        FrontPanel = 3,
        OverviewScreen = 4,
        ControlSurface = 5,
        ChannelView1 = 6,
        ChannelView2 = 7,
        SetupMenu = 8,
        AutomationMenu = 9,
        EffectsMenu = 10

        // Add More as needed
    }
}
