using System.ComponentModel.Composition;
using global::System;
using global::System.Collections.Generic;
using global::System.Globalization;
using PRIRORA.NetworkTypes;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace DanteUpdateServer.Assigner
{
    /// <summary>
    /// Exports a VersionDataConverter.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class VersionDataConverter
    {
        /// <summary>
        /// Zero stands for an unknown version on both sides: the device reported none, or no update
        /// file was found.
        /// </summary>
        public const int UnknownVersion = 0;
        public const string UnknownVersionText = "";
        [Import(RequiredCreationPolicy = CreationPolicy.Shared)]
        private ProgramDataPathLookup programDataPathLookup;

        /// <summary>
        /// Gets the version data derived from the device's firmware version information and
        /// query state.
        /// </summary>
        /// <param name="device">The target build device.</param>
        /// <param name="networkNodeId">The network node id of the target build device.</param>
        /// <param name="currentVersion">The device's current versioning information.</param>
        /// <returns>A version data object for the target build device.</returns>
        public VersionData[] GetVersionData(DanteFacade.Browsing.Device device,
            int networkNodeId, DeviceFirmwareVersioner.FirmwareVersionData currentVersion)
        {
            // An expected version of 0 (no program data) still differs from any nonzero current
            // version, so updateRequired is true even when there is no file to install.
            uint expectedVersion = GetExpectedVersion(device);
            bool updateRequired = expectedVersion != currentVersion.FirmwareVersion;
            // The result always holds exactly one entry per device, so the aggregator can flatten
            // all devices into one list.
            return new VersionData[]{
                new VersionData(device.Name, FormatVersion(currentVersion.FirmwareVersion),
            FormatVersion(expectedVersion), GetStatusText(currentVersion, expectedVersion, updateRequired), updateRequired, networkNodeId)
            };
        }

        /// <summary>
        /// Maps the device's program data to the expected update version.
        /// </summary>
        /// <param name="device">The target build device.</param>
        /// <returns>The expected update version of the target build device, or 0 if none.</returns>
        public uint GetExpectedVersion(DanteFacade.Browsing.Device device)
        {
            string directory = programDataPathLookup.GetProgramDataDirectory(device);
            // No program data directory for this device means there is no update file, which is
            // reported as version 0.
            if (directory == null)
            {
                return 0;
            }
            return ProgramDataHelper.GetVersionId(directory);
        }

        private static string FormatVersion(uint version)
        {
            // A version of 0 is shown as empty text, not as "0".
            if (version == 0)
            {
                return UnknownVersionText;
            }
            return version.ToString(CultureInfo.InvariantCulture);
        }

        private static string GetStatusText(DeviceFirmwareVersioner.FirmwareVersionData currentVersion,
            uint expectedVersion, bool updateRequired)
        {
            // Checks run in order of priority: a missing current version is reported before a
            // missing update file, and both before an up-to-date or update-required state.
            if (currentVersion.FirmwareVersion == 0)
            {
                // When no version was read, any status text reported by the versioner (such as a
                // query state) is shown instead of the generic error.
                if (!string.IsNullOrEmpty(currentVersion.Status))
                {
                    return currentVersion.Status;
                }
                return "Error: No current version";
            }
            // The update file is checked only after the current version is known to be nonzero.
            if (expectedVersion == 0)
            {
                return "Error: Missing update file";
            }
            if (currentVersion.FirmwareVersion == expectedVersion)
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
        /// Gets the network node id of the device that <paramref name="versionData"/> describes.
        /// </summary>
        /// <param name="versionData">The version data which has the device information.</param>
        /// <returns>The network node id of the device.</returns>
        public static int GetNetworkNodeId(VersionData versionData)
        {
            // The network node id is stored in the Connector field of VersionData.
            return versionData.Connector;
        }
    }
}
