/*
 * Pushes device-wide gain conditioning into channels. For each channel in order,
 * PopulateGainAdjustment first receives the auto-pad switch. Then each of that channel's handlers
 * receives the auto-pad switch and the operating level as device-level range modifiers.
 */
using System.Collections.Generic;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.DanteStageBox.Driver;

namespace DanteStageBox.Driver
{
    internal static class GainConditioningExtensions
    {
        public static void ApplyGainConditioning(this IEnumerable<IGainAdjustmentOwner> channels, IProvidesAnalogueGainConditioning conditioning)
        {
            foreach (IGainAdjustmentOwner channel in channels)
            {
                channel.PopulateGainAdjustment(conditioning.AutoPadEnable);
                foreach (PRIRORA.TempestDante.IODevice.Control.GainAdjustmentHandler handler in channel.GainAdjustmentHandlers)
                {
                    // OperatingLevel is read once per handler, so a channel with no handlers never
                    // reads it.
                    handler.ConfigureDeviceGainRangeModifiers(conditioning.AutoPadEnable, conditioning.OperatingLevel);
                }
            }
        }
    }
}
