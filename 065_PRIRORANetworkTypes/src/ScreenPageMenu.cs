using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The root Menu item types
    /// </summary>
    [Serializable]
    public enum ScreenPageMenuRootItem
    {
        // Please do NOT change values as these map directly to config.ini
        ChannelView = 0,
        Setup = 1,
        Automation = 2,
        Overview = 3,
        Effects = 4,
        Matrix = 5,
        ScreenQuery = 6,
        Tools = 7,
    }

    /// <summary>
    /// The Setup Menu item types
    /// </summary>
    [Serializable]
    public enum ScreenPageMenuSetupFileManagerItem
    {
        //Order matches how they are displayed on screen...
        // NB: Do NOT change order/values as these are hard-coded
        Showfiles = 0,
        PatchManager,
        Presets
    }

    /// <summary>
    /// The Setup Menu item types
    /// </summary>
    [Serializable]
    public enum ScreenPageMenuSetupItem
    {
        //Order matches how they are displayed on screen...
        // NB: Do NOT change order/values as these are hard-coded
        Options = 0,
        ConsoleConfiguration,
        IO,
        XyRouting,
        FileManager,
        LayerManager,
        SystemPower,
    }

    /// <summary>
    /// The Setup Options Menu item types
    /// </summary>
    [Serializable]
    public enum ScreenPageMenuSetupOptionsItem
    {
        //Order matches how they are displayed on screen...
        // NB: Do NOT change order/values as these are hard-coded
        Console = 0,
        System,
        Surface,
        User,
        UserKeys,
        Remote,
        Network,
        Daw,
        ExternalControl,
    }

    /// <summary>
    /// The Setup System Power Menu Item types
    /// </summary>
    [Serializable]
    public enum ScreenPageMenuSetupSystemPowerItem
    {
        // NB: Do NOT change order/values as these are hard-coded
        Power = 0,
        System,
    }

    /// <summary>
    /// The Tool Menu item types
    /// </summary>
    [Serializable]
    public enum ScreenPageMenuToolsItem
    {
        //Order matches how they are displayed on screen...
        TalkbackGroups = 0,
        SignalSwitcher,
        EventManager,
    }

    /// <summary>
    /// These values are hard-coded, and all are implicit after the root items; inserting anywhere
    /// shifts every later value.
    /// </summary>
    [Serializable]
    public enum ScreenPageSoftkeyMenuSelection
    {
        // NB: Do NOT change order/values as these are hard-coded
        ScreenPageResetMenuSelection= 0,

        // Main Menu
        ScreenPageMenuRootItemChannelView = 1,
        ScreenPageMenuRootItemSetup,
        ScreenPageMenuRootItemAutomation,
        ScreenPageMenuRootItemOverview,
        ScreenPageMenuRootItemEffects,
        ScreenPageMenuRootItemMatrix,
        ScreenPageMenuRootItemScreenQuery,
        ScreenPageMenuRootItemTools,

        // Setup
        ScreenPageFullSetupItemConsoleConfiguration,
        ScreenPageFullSetupItemLayerManager,
        ScreenPageFullSetupItemIO,
        ScreenPageFullSetupItemXyRouting,
        ScreenPageFullSetupItemFileManager,

        // Setup - Options Menu
        ScreenPageFullSetupOptionsItemConsole,
        ScreenPageFullSetupOptionsItemSystem,
        ScreenPageFullSetupOptionsItemSurface,
        ScreenPageFullSetupOptionsItemUser,
        ScreenPageFullSetupOptionsItemUserKeys,
        ScreenPageFullSetupOptionsItemRemote,
        ScreenPageFullSetupOptionsItemNetwork,
        ScreenPageFullSetupOptionsItemDaw,
        ScreenPageFullSetupOptionsItemExternalControl,

        // Setup - File Manager Menu
        ScreenPageFullSetupFileManagerItemPatchManager,
        ScreenPageFullSetupFileManagerItemPresets,
        ScreenPageFullSetupFileManagerItemShowfiles,

        // Tools
        ScreenPageFullToolsItemTalkbackGroups,
        ScreenPageFullToolsItemSignalSwitcher,
        ScreenPageFullToolsItemEventManager
    }

    /// <summary>
    /// The root FaderInterface Screen View Menu item types
    /// </summary>
    /// <remarks>Console Order</remarks>
    
    [Serializable]    
    public enum ScreenViewMenuRootItem
    {
        [System.ComponentModel.Description("Channel View")]
        ChannelView = 0,
        [System.ComponentModel.Description("Setup")]
        Setup,
        [System.ComponentModel.Description("Automation")]
        Automation,
        [System.ComponentModel.Description("Overview")]
        Overview,
        [System.ComponentModel.Description("Effects")]
        Effects,
        [System.ComponentModel.Description("Channel View 2")]
        ChannelView2
    }
}
