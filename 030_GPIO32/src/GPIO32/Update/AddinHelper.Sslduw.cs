using System;

using System.Diagnostics.CodeAnalysis;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;


namespace GPIO32.Update
{
  /// <summary>
  /// Provides the path and handler for the device updater.
  /// 
  /// In this case, the GPIO32_Firmware directory below the host process directory.
  /// </summary>
  [SuppressMessage ("Style", "CC0044:No unused privates", Justification = "Provided via reflection loading.")]
  internal sealed class FirmwareDirectoryProvider : IProvidesProgramDataPath
  {
    /// <summary>
    /// Name of the directory in which this updater looks for firmware files. 
    /// </summary>
    public    const     String    DirectoryName         = "GPIO32_Firmware";


    /// <summary>
    /// The device handler to provide.
    /// </summary>
    private readonly DanteProgrammableDeviceHandler deviceHandler;


    /// <summary>
    /// Constructor.
    /// 
    /// Creates an instance of this updater.
    /// </summary>
    /// <param name="deviceHandler">DeviceHandler to provide.</param>
    internal FirmwareDirectoryProvider (Gpio32DeviceHandler deviceHandler)
    {
      // Stored as the base handler type so DeviceHandler can return it unchanged; a null handler
      // is not rejected here.
      this.deviceHandler = deviceHandler;
    }


    /// <summary>
    /// Handler to provide.
    /// 
    /// In this case, the GPIO32 device handler.
    /// </summary>
    public DanteProgrammableDeviceHandler DeviceHandler => this.deviceHandler;


    /// <summary>
    /// Path to the directory in which to look for files to load.
    /// 
    /// In this case, the GPIO32_Firmware path.
    /// </summary>
    public String DirectoryPath => $"{ProgramDataHelper.HostProcessDirectoryPath}\\GPIO32_Firmware";
  }
}
