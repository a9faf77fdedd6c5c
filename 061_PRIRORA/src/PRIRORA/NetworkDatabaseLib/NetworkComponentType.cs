/*
 * Identifies the kind of component a process runs as, grouped into Live, Broadcast and shared tool
 * entries, with Unknown as the zero default. NetworkGroupManager matches these names as text from
 * its XML file with Enum.TryParse. Renaming a member therefore breaks files that still use the old
 * name. The values are implicit, so inserting a member shifts the numbers of every member after
 * it.
 */
namespace PRIRORA.NetworkDatabaseLib
{
    public enum NetworkComponentType
    {
        Unknown,

        LiveFrontPanel,
        LiveOverviewScreen,
        LiveAudioServer,
        LiveMetersDisplay,
        LiveControlSurface,
        LiveSmallScreen,
        LiveMeterDataManager,
        LiveTestHarness,
        LiveTabletBridge,
        LiveChannelView,

        BroadcastFrontPanel,
        BroadcastOverviewScreen,
        BroadcastAppManager,
        BroadcastAudioServer,
        BroadcastMetersDisplay,
        BroadcastControlSurface,
        BroadcastSmallScreen,
        BroacastMeterDataManager,
        BroadcastMeterBridgeController,
        BroadcastMeterBridge1,
        BroadcastMeterBridge2,
        BroadcastMeterBridge3,
        BroadcastMeterBridge4,
        BroadcastMeterBridge5,
        BroadcastTestHarness,
        BroadcastSyslogServer,
        BroadcastTinyScreen,
        BroadcastAutomationMenu,
        BroadcastEffectsMenu,
        BroadcastChannelView1,
        BroadcastChannelView2,
        BroadcastSetupMenu,

        SystemStartSequencer,
        HelpBrowser,
        GroupSnoop,
        DscopeManager,

        NC_DDC_LOGGING_SERVICE,
    }
}
