/*
 * Tells the update framework where this device's firmware files live, as one shared instance. The
 * path is a fixed folder beneath the host process directory. The provider also exposes the shared
 * device handler it receives when it is constructed.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace A16_D16.Update
{
    [Export(typeof(IProvidesProgramDataPath))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class ProgramDataPathProvider : IProvidesProgramDataPath
    {
        
        /// <summary>
        /// Folder name appended to the host directory; renaming it moves where firmware is looked
        /// up.
        /// </summary>
        public const string FolderName = "A16_D16_Firmware";

        private readonly DanteProgrammableDeviceHandler deviceHandler;

        /// <summary>
        /// The composition container supplies the shared handler exported under the handlers
        /// contract.
        /// </summary>
        [ImportingConstructor]
        internal ProgramDataPathProvider([Import(typeof(IProvidesDanteProgrammableDeviceHandlers))] UpdateDeviceHandler handler)
        {
            this.deviceHandler = handler;
        }

        public DanteProgrammableDeviceHandler DeviceHandler
        {
            get
            {
                return this.deviceHandler;
            }
        }

          
        public string DirectoryPath
        {
            get
            {
                // Joined with a literal backslash rather than a path-combining call.
                return ProgramDataHelper.HostProcessDirectoryPath + '\\' + FolderName;
            }
        }
    }
}
