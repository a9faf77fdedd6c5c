/*
 * Keeps one diagnostics command level per hosted Dante device inside FormResolver's shared
 * "IODevice" level. The level is named after the device's index on its host. The constructor
 * subscribes to DevicesHost's integration and removal events. Integration builds a level such as
 * "D3" holding the device's commands and adds it; removal takes it out again. deviceLevels maps
 * the host index to its level, holds at most one level per index, and is locked for every lookup
 * and change.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using IODevice;
using IODevice.Diagnostics;
using UtilsLib;
using UtilsLib.Composition;
using TempestDante.IODevice.Diagnostics;


#pragma warning disable CS1591

namespace TempestDante.IODevice
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (IServerBootstrapComponent))]
    sealed internal class ReferenceQueue
        : ServerBootstrapComponent
    {
        private readonly FormResolver diagnostics;
        /// <summary>
        /// Keyed by IndexOnHost. The event handlers and the public methods both use it, always
        /// under its lock.
        /// </summary>
        private readonly Dictionary<int, CmdInterp.CmdLevel> deviceLevels = new Dictionary<int, CmdInterp.CmdLevel>();

        [ImportingConstructor]
        private ReferenceQueue(FormResolver diagnostics)
        {
            this.diagnostics = diagnostics;

            DeviceCollection
                hostedDevices = DevicesHost.Instance.HostedDevices;

            hostedDevices.HostedDeviceIntegrated += OnHostedDeviceIntegrated;
            hostedDevices.RemovedDevice += OnRemovedDevice;
        }


        private static string GetLevelName(int index)
        {
            // InvariantCulture keeps the name as plain digits, so index 12 gives "D12".
            return "D" + index.ToString(CultureInfo.InvariantCulture);
        }

        private static string GetLevelDescription(int index)
        {
            return string.Format("Diagnostics for the device at index {0}.", index);
        }

        private static CmdInterp.CmdLevel CreateLevel(int index)
        {
            return new CmdInterp.CmdLevel(GetLevelName(index), GetLevelDescription(index));
        }

        private static void AddDeviceCommands(CmdInterp.CmdLevel cmdLevel, DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(cmdLevel != null, "cmdLevel != null");
            PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");

            // Both indexed commands are given the level, the host and the index when they are
            // constructed. The driver then adds its own commands to the same level.
            var nameCommand = new IndexedDeviceNameCommand(deviceDriver.Host, deviceDriver.IndexOnHost, cmdLevel);

            var ioSubmitNameCommand =
                new IndexedDeviceIoSubmitNameCommand(deviceDriver.Host, deviceDriver.IndexOnHost, cmdLevel);

            deviceDriver.AddCommands(cmdLevel);
        }

        private void OnHostedDeviceIntegrated(object sender, DeviceEventArgs args)
        {
            // A driver that is not a DanteDeviceDriver is skipped, since ExitStub asserts against a
            // null driver.
            if (args.DeviceDriver is DanteDeviceDriver deviceDriver)
                ExitStub(deviceDriver);
        }

        private void OnRemovedDevice(object sender, DeviceEventArgs args)
        {
            if (args.DeviceDriver is DanteDeviceDriver deviceDriver)
                ExtractLine(deviceDriver);
        }

        public bool ExitStub(DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);

            var index = deviceDriver.IndexOnHost;

            lock (deviceLevels)
            {
                // An index that already has a level returns false and keeps the existing level. A
                // second driver arriving at index 3 does not replace the level "D3".
                if (deviceLevels.ContainsKey(index))
                    return false;

                var level = CreateLevel(index);

                AddDeviceCommands(level, deviceDriver);

                // The map and the shared level are updated together under the lock, so a
                // concurrent removal sees both or neither.
                deviceLevels[index] = level;

                diagnostics.DetachEditor.AddCmd(level);
            }

            return true;
        }

        public bool ExtractLine(DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);

            var index = deviceDriver.IndexOnHost;

            lock (deviceLevels)
            {
                CmdInterp.CmdLevel level;
                // An index with no level returns false. Otherwise the level leaves the shared
                // command level first and is then forgotten.
                if (!deviceLevels.TryGetValue(index, out level))
                    return false;

                diagnostics.DetachEditor.RemoveCmd(level);

                deviceLevels.Remove(index);
            }

            return true;
        }
    }
}
