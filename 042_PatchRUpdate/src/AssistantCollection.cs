/*
 * Pairs the firmware update handler with a folder. The constructor keeps a RegistryContext,
 * DeviceHandler returns it as its base handler type, and DirectoryPath places a folder named after
 * Version under the host process directory.
 */
using System;

using PRIRORA.DanteSerialUpdate;
using PRIRORA.UtilsLib;
using PRIRORA.SerialUpdate;

namespace PatchR.Update
{
    internal sealed class AssistantCollection : IProvidesProgramDataPath
    {
        internal AssistantCollection(RegistryContext deviceHandler)
        {
            _deviceHandler = deviceHandler;
        }

        public DanteProgrammableDeviceHandler DeviceHandler
        {
            get { return _deviceHandler; }
        }

        public string DirectoryPath
        {
            get
            {
                // For example, a host directory of C:\Data gives C:\Data\PatchR_Firmware.
                string updatePath = ProgramDataHelper.HostProcessDirectoryPath + @"\" + Version;

                return (updatePath);
            }
        }

        public const string Version = "PatchR_Firmware";
        private readonly DanteProgrammableDeviceHandler _deviceHandler;
    }
}
