/*
 * Base for gain-conditioning providers that supply only an auto-pad switch. Subclasses implement
 * AutoPadEnable, and the explicitly implemented OperatingLevel throws NotSupportedException
 * whenever it is read through the interface.
 */
using System;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.TempestDante.IODevice.Control;

namespace DanteStageBox.Driver
{
	internal abstract class AutoPadGainConditioningProvider : IProvidesAnalogueGainConditioning
	{
		protected AutoPadGainConditioningProvider()
		{
		}

		public abstract SwitchDeviceParameter AutoPadEnable { get; }

		IntDeviceParameter IProvidesAnalogueGainConditioning.OperatingLevel
		{
			get
			{
				throw new NotSupportedException();
			}
		}
	}
}
