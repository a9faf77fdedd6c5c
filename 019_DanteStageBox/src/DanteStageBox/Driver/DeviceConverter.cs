using System.Collections.Generic;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.DanteStageBox.Driver;

namespace DanteStageBox.Driver
{
    internal static class DeviceConverter
    {
        /// <summary>
        /// Applies the device-wide auto pad switch and operating level to every handler of every
        /// channel; an empty sequence of channels does nothing.
        /// </summary>
        public static void ConnectConfig(this IEnumerable<DirectoryEditor> channels, IProvidesAnalogueGainConditioning conditioning)
        {
            foreach (DirectoryEditor channel in channels)
            {
                channel.DetachDirectory(conditioning.AutoPadEnable);
                // Handlers are configured after the channel has been detached from the switch.
                foreach (PRIRORA.TempestDante.IODevice.Control.GainAdjustmentHandler handler in channel.ClearPciture)
                {
                    handler.ConfigureDeviceGainRangeModifiers(conditioning.AutoPadEnable, conditioning.OperatingLevel);
                }
            }
        }
    }
}
