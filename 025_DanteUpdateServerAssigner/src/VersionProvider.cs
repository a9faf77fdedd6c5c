/*
 * Builds the version row shown for a device by comparing its reported firmware version with the
 * version taken from that device's program-data directory. A zero on either side means unknown: it
 * is shown as empty text and selects an error status. The path lookup is supplied by MEF import,
 * so GetExpectedVersion needs a composed instance.
 */
using System.ComponentModel.Composition;
using System.Globalization;
using DanteFacade.Browsing;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.DanteUpdateServer;
using PRIRORA.NetworkTypes;
using PRIRORA.SerialUpdate;
using PRIRORA.Severity;
using DeviceFirmwareVersioner = PRIRORA.DanteSerialUpdate.DeviceFirmwareVersioner;

namespace DanteUpdateServer.Assigner
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed internal class VersionProvider
    {
        public const int DefaultNumber = 0;

        public const string DefaultText = "";

        [Import(RequiredCreationPolicy = CreationPolicy.Shared)]
        private ProgramDataPathLookup programDataPathLookup;

        public VersionData[] CreateVersionData(Device device, int connector,
            DeviceFirmwareVersioner.FirmwareVersionData firmwareVersionData)
        {
            var expectedVersion = GetExpectedVersion(device);
            // Plain inequality, so expected 0 against current 5 still gives true, while the status
            // text then reports the missing update file.
            var needsUpdating = expectedVersion != firmwareVersionData.FirmwareVersion;

            // Returns a single-element array; connector carries the number the caller passes,
            // which the converter later matches against device node ids, and the last two numbers
            // are zero.
            return new[]
                       {
                           new VersionData(
                               device.Name,
                               FormatVersion( firmwareVersionData.FirmwareVersion ),
                               FormatVersion( expectedVersion ),
                               GetStatusText( firmwareVersionData, expectedVersion, needsUpdating ),
                               needsUpdating,
                               "Update",
                               connector, 0,
                               0 )
                       };
        }

        public uint GetExpectedVersion(Device device)
        {
            var parentDirectoryPath = programDataPathLookup.GetProgramDataDirectory(device);
            // No directory for the device yields 0, the same value used for "no expected version".
            if (parentDirectoryPath == null)
            {
                return 0;
            }

            return ProgramDataHelper.GetVersionId(parentDirectoryPath);
        }

        private static string FormatVersion(uint version)
        {
            // Zero renders as empty text; any other value renders in invariant culture, so 1234
            // becomes "1234" in every locale.
            return version == 0U
                       ? ""
                       : version.ToString(CultureInfo.InvariantCulture);
        }

        private static string GetStatusText(DeviceFirmwareVersioner.FirmwareVersionData firmwareVersionData, uint expectedVersion,
            bool needsUpdating)
        {
            // Checks run in priority order: a missing current version first, then a missing update
            // file, then equality, then the update prompt.
            if (firmwareVersionData.FirmwareVersion == 0U)
            {
                // Prefers the versioner's own status message when it has one.
                return string.IsNullOrEmpty(firmwareVersionData.Status)
                           ? "Error: No current version"
                           : firmwareVersionData.Status;
            }

            if (expectedVersion == 0U)
            {
                return "Error: Missing update file";
            }

            if (firmwareVersionData.FirmwareVersion == expectedVersion)
            {
                return "Up to date";
            }

            // Reached only when both versions are nonzero and differ, so with the value
            // CreateVersionData passes, needsUpdating is true here.
            return needsUpdating
                       ? "Press and hold button to start update"
                       : string.Empty;
        }

        /// <summary>
        /// Returns the connector stored in the row; VersionsAggregator fills it with the device's
        /// node id.
        /// </summary>
        public static int GetConnector(VersionData versionData)
        {
            return versionData.Connector;
        }
    }
}
