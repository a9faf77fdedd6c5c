/*
 * An abstract gain-conditioning provider: subclasses supply AutoPadEnable, but reading
 * OperatingLevel through the interface throws NotSupportedException.
 */
namespace DanteStageBox.Driver
{
    using PRIRORA.DanteStageBox.Driver;
    using PRIRORA.TempestDante.IODevice.Control;
    internal abstract class DriveInvoker : IProvidesAnalogueGainConditioning
    {
        public abstract SwitchDeviceParameter AutoPadEnable { get; }

        PRIRORA.TempestDante.IODevice.Control.IntDeviceParameter IProvidesAnalogueGainConditioning.OperatingLevel
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }
    }
}
