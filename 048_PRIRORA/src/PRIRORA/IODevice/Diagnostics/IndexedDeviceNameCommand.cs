/*
 * Registers a NAME command on the given command level that prints the name of the device at one
 * fixed index. The device is fetched again each time the command runs, so the output follows
 * whatever device the host holds at that index at that moment.
 */
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.IODevice.Diagnostics
{
    public class IndexedDeviceNameCommand
    {
        private readonly IHostsDevices devicesHost;
        private readonly int deviceIndex;

        public IndexedDeviceNameCommand(IHostsDevices devicesHost, int deviceIndex, CmdLevel cmdLevel)
        {
            PriroraAssert.Assert(devicesHost != null, "devicesHost != null");
            PriroraAssert.Assert(cmdLevel != null, "cmdLevel != null");

            this.devicesHost = devicesHost;
            this.deviceIndex = deviceIndex;

            Cmd deviceNameCmd = new Cmd("NAME",
                string.Format(@"Displays the name of the device at index {0}", deviceIndex),
                GenerateName
            );
            cmdLevel.AddCmd(deviceNameCmd);
        }

        private void GenerateName()
        {
            // A null device prints a notice instead of failing.
            DeviceDriverBase device = devicesHost.GetDeviceAtIndex(deviceIndex);
            if (device != null)
            {
                Console.WriteLine(@"Device at {0}: ""{1}""", deviceIndex, device.Name);
            }
            else
            {
                Console.WriteLine(@"No device at index {0}", deviceIndex);
            }
        }
    }
}
