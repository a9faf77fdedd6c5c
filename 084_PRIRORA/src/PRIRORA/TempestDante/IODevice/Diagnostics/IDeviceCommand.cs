using PRIRORA.CmdInterp;

namespace PRIRORA.TempestDante.IODevice.Diagnostics
{
    /// <summary>
    /// Device command.
    /// </summary>
    public interface IDeviceCommand
    {
        /// <summary>
        /// Constructs a command.
        /// </summary>
        /// <returns>CmdBase.</returns>
        CmdBase BuildCmd();
    }
}
