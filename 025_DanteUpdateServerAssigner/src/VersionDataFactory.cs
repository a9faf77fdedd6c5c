/*
 * Builds display data that compares a device's running firmware version with the version of the
 * local update file found through ProgramDataPathLookup. A version of 0 means "none" and is shown
 * as empty text. The status line is chosen in priority order: missing device version, missing
 * update file, up to date, update needed.
 */
using DanteFacade.Browsing;
using PRIRORA.AssignerLib;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.NetworkTypes;
using PRIRORA.SerialUpdate;
using PRIRORA.Severity;
using System.ComponentModel.Composition;
using System.Globalization;

namespace DanteUpdateServer.Assigner
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class VersionDataFactory
    {
        public const int NoVersion = 0;
        public const string NoVersionText = "";

        /// <summary>
        /// MEF sets this imported field after the constructor has run, so it is still null inside
        /// the constructor.
        /// </summary>
        [Import(RequiredCreationPolicy = CreationPolicy.Shared)]
        private ProgramDataPathLookup programDataPathLookup;

        public VersionDataFactory() { }

        public VersionData[] CreateVersionData(Device device, int connector, DeviceFirmwareVersioner.FirmwareVersionData firmwareVersionData)
        {
            var localVersionNo = GetLocalVersionId(device);
            // Any difference counts as an update, including when either side is 0. Example: device
            // version 5 with no local file gives local 0, so updateRequired is true and the status
            // is "Error: Missing update file".
            var updateRequired = localVersionNo != firmwareVersionData.FirmwareVersion;

            return new[] {
                new VersionData(
                    device.Name,
                    FormatVersion(firmwareVersionData.FirmwareVersion),
                    FormatVersion(localVersionNo),
                    GetStatus(firmwareVersionData, localVersionNo, updateRequired),
                    updateRequired,
                    "Update",
                    connector,
                    0,
                    0)
            };
        }

        public uint GetLocalVersionId(Device device)
        {
            string programDataPath = programDataPathLookup.GetProgramDataDirectory(device);

            // A device with no program data directory reports local version 0.
            if (programDataPath == null) { return 0; }

            return ProgramDataHelper.GetVersionId(programDataPath);
        }

        private static string FormatVersion(uint version)
        {
            return version == 0
                ? ""
                : version.ToString(CultureInfo.InvariantCulture);
        }

        private static string GetStatus(
            DeviceFirmwareVersioner.FirmwareVersionData firmwareVersionData,
            uint localVersion,
            bool updateRequired)
        {
            // A missing device version takes priority over every other status. The versioner's own
            // status text is shown if it has one, and a generic error if not.
            if (firmwareVersionData.FirmwareVersion == 0)
            {
                return string.IsNullOrEmpty(firmwareVersionData.Status)
                    ? "Error: No current version"
                    : firmwareVersionData.Status;
            }

            if (localVersion == 0)
            {
                return "Error: Missing update file";
            }

            if (firmwareVersionData.FirmwareVersion == localVersion)
            {
                return "Up to date";
            }

            if (updateRequired)
            {
                return "Press and hold button to start update";
            }

            return string.Empty;
        }

        /// <summary>
        /// For data built by CreateVersionData, the connector is the device's NetworkNodeId cast to
        /// int.
        /// </summary>
        public static int GetConnector(VersionData versionData)
        {
            return versionData.Connector;
        }
    }
}
