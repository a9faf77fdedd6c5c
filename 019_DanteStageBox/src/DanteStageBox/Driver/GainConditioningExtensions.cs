/*
 * For each channel, this hands the provider's auto-pad switch to ExtractRegistry. It then
 * configures every gain handler the channel yields with that switch and the operating level,
 * reading both from the provider on each call. With no channels, the provider is never read.
 */
using System.Collections.Generic;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.TempestDante.IODevice.Control;

namespace DanteStageBox.Driver
{
	internal static class GainConditioningExtensions
	{
		public static void ApplyGainConditioning(this IEnumerable<ActionStack> channels,
		                                IProvidesAnalogueGainConditioning gainConditioning)
		{
			foreach (var channel in channels)
			{
				channel.ExtractRegistry(gainConditioning.AutoPadEnable);
				foreach (var gainAdjustmentHandler in channel.PrintImage)
				{
					gainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(gainConditioning.AutoPadEnable, gainConditioning.OperatingLevel);
				}
			}
		}
	}
}
