using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The Server Location
    /// </summary>
    [Serializable]
    public enum ServerLocation
    {
        /// <summary>
        /// Implicit values from zero; the trailing notes name the process for each location, and
        /// inserting a member renumbers all later ones.
        /// </summary>
        AudioServer = 0,            //  Console Engine
        PreviewServer,              //  Console Engine
        FrontPanel,                 //  FrontPanelServer
        ControlSurface,             //  Backlight
        MetersDisplay,              //  Backlight
        OverviewScreen,             //  FrontPanelServer
        HelpBrowser,                //  not implemented
        SmallScreen,                //  Backlight
        TestHarness,                //  Test Harness
        MeterDataManager,           //  Data Router
        Standalone,
        OscEndPoint,                //  OSC Communication manager
        MeterBridge,                //  PC UI
        TabletBridge,               //  Optional PC UI
        MeterBridgeScreen2,         //  Optional PC UI
        MeterBridgeScreen3,         //  Optional PC UI
        MeterBridgeScreen4,         //  Optional PC UI
        MeterBridgeScreen5,         //  Optional PC UI
        MeterBridgeController,      // MEterBridge Remote Control process
        TinyScreen,                 //  Optional Small Screen
        AutomationMenu,
        EffectsMenu,
        ChannelView1,
        ChannelView2,
        SetupMenu,
        DscopeManager,              //  19.12.2015 Core2 Dscope Manager
        AppManager,
    }
}
