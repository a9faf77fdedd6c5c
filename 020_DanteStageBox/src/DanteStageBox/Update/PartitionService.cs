/*
 * Pairs the FileProvider handler with a firmware folder under the host process's program-data
 * directory; the handler is fixed at construction.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace DanteStageBox.Update
{
  internal sealed class PartitionService : IProvidesProgramDataPath
  {
    internal PartitionService(FileProvider deviceHandler)
    {
      this.deviceHandler = deviceHandler;
    }

    public const string Id = "DanteStageBoxFirmware";

    private readonly DanteProgrammableDeviceHandler deviceHandler;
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
        // The folder name is a separate literal, so changing Id alone does not move the folder.
        return ProgramDataHelper.HostProcessDirectoryPath + "\\DanteStageBoxFirmware";
      }
    }
  }
}
