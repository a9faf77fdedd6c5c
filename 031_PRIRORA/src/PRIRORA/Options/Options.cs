using System;
using System.IO;
using System.Reflection;

namespace PRIRORA.Options
{
    /// <summary>
    /// Product family of the running program, taken once from the name of its executable:
    /// NetworkIOController is the Dante controller, NetworkIOUpdater the network I/O updater.
    /// Each family uses the file structure of the same name.
    /// </summary>
    public static class Options
    {
        private enum ProductFamily
        {
            None,
            Live,
            Broadcast,
            ControlRoomCore,
            DanteController,
            NetworkIoUpdater,
            XlDeskFirmwareUpdater,
            Exercises,
            GroupSnoop,
            DanteDotNetTest,
            DanteUpdateTest,
            TestHarness,
        }

        private static readonly ProductFamily sm_Family = FamilyFromExecutable();

        public static bool IsLiveFamily => sm_Family == ProductFamily.Live;
        public static bool IsBroadcastFamily => sm_Family == ProductFamily.Broadcast;
        public static bool IsControlRoomCoreFamily => sm_Family == ProductFamily.ControlRoomCore;
        public static bool IsDanteControllerFamily => sm_Family == ProductFamily.DanteController;
        public static bool IsNetworkIoUpdaterFamily => sm_Family == ProductFamily.NetworkIoUpdater;
        public static bool IsXlDeskFirmwareUpdaterFamily => sm_Family == ProductFamily.XlDeskFirmwareUpdater;
        public static bool IsExercisesFamily => sm_Family == ProductFamily.Exercises;
        public static bool IsGroupSnoopFamily => sm_Family == ProductFamily.GroupSnoop;
        public static bool IsDanteDotNetTestFamily => sm_Family == ProductFamily.DanteDotNetTest;
        public static bool IsDanteUpdateTestFamily => sm_Family == ProductFamily.DanteUpdateTest;
        public static bool IsATestHarness => sm_Family == ProductFamily.TestHarness;

        public static bool HasLiveFileStructure => IsLiveFamily;
        public static bool HasBroadcastFileStructure => IsBroadcastFamily;
        public static bool HasDanteControllerFileStructure => IsDanteControllerFamily;
        public static bool HasNetworkIoUpdaterFileStructure => IsNetworkIoUpdaterFamily;
        public static bool HasXlDeskFirmwareUpdaterFileStructure => IsXlDeskFirmwareUpdaterFamily;
        public static bool HasExercisesFileStructure => IsExercisesFamily;
        public static bool HasGroupSnoopFileStructure => IsGroupSnoopFamily;
        public static bool HasDanteDotNetTestFileStructure => IsDanteDotNetTestFamily;

        // Only the broadcast family has two channel views (its network components list
        // BroadcastChannelView1 and BroadcastChannelView2; the live family has one).
        public static bool HasSeparateChannelViews => IsBroadcastFamily;

        /// <summary>The controller restricts devices through the allowed devices list (a licensed feature).</summary>
        public static bool HasAllowedDevicesListFeature => IsDanteControllerFamily;

        // Each desk family runs its own DSP; the other programs run none.
        public static bool UsesLiveDsp => IsLiveFamily;
        public static bool UsesBroadcastDsp => IsBroadcastFamily;

        // Immersive formats with side and top speakers (7.1, 5.1.2 ... 7.1.4) are broadcast ones.
        public static bool SupportsTopSpeakers => IsBroadcastFamily;
        public static bool SupportsSideSpeakers => IsBroadcastFamily;

        // Dynamic automation records and replays moves on a mixing desk, so only the desk families have it.
        public static bool SupportsDynamicAutomation => IsLiveFamily || IsBroadcastFamily;

        // No family is shown to take meter attack down to instant: the attack knob keeps its default minimum.
        public static bool IsMeterBallisticAttackRateInstant => false;

        // No family is shown to keep the keyboard on the main screen: it centres on the text box's own window.
        public static bool AlwaysShowKeyboardOnMainScreen => false;

        // The desks' touch screens hide the mouse pointer while it is not moved.
        public static bool UsesMouseVanishOnIdle => IsLiveFamily || IsBroadcastFamily;

        private static ProductFamily FamilyFromExecutable()
        {
            string name;
            try
            {
                Assembly entry = Assembly.GetEntryAssembly();
                name = entry != null ? entry.GetName().Name : Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
            }
            catch (Exception)
            {
                return ProductFamily.None;
            }

            switch (name)
            {
                case "NetworkIOController": return ProductFamily.DanteController;
                case "NetworkIOUpdater": return ProductFamily.NetworkIoUpdater;
                default: return ProductFamily.None;
            }
        }
    }
}
