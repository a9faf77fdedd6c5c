/*
 * Extension method that registers the signal overload flag of every meterable analogue input and
 * output with the device's event LogicalOr parameter.
 */
namespace SB_32_24.Driver
{
	using System.Collections.Generic;
	using System.Linq;

	using PRIRORA.IODevice;
	using PRIRORA.IODevice.Parameter;
	using PRIRORA.SB_32_24;
	using PRIRORA.TempestDante.IODevice;
	using PRIRORA.TempestDante.IODevice.Control;
	using PRIRORA.UtilsLib;

	internal static class ToolboxStream
	{
		public static void CloseToolbar(this DanteDeviceDriver<DeviceParameterId> device)
		{
			PriroraAssert.Assert(device != null);

			var ioCol = device.GetDeviceIOCollection(SubHostId.Analogue);

			// Inputs come before outputs in the array, and any IO that is not IMeterable is
			// skipped by OfType instead of failing a cast.
			device.GetDeviceParameter<LogicalOrDeviceParameter>(DeviceParameterId.EventLogicalOrDeviceParameterId)
				.RegisterSwitchParameters(
					Enumerables.Flatten<DeviceIO>(new IEnumerable<DeviceIO>[] { ioCol.Inputs, ioCol.Outputs })
						.OfType<IMeterable>()
						.Select(meterable => meterable.SignalOverloadFlagParameter)
						.ToArray<BoolDeviceParameter<bool>>());
		}
	}
}
