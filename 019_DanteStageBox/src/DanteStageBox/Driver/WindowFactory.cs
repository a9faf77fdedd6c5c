/*
 * Extension helpers for stage box drivers. JoinPane collects the reset switches that
 * GetResetSwitches yields for each analogue input channel a device hosts, and registers them with
 * that device's ResetGainCompensation multi-switch parameter.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.IODevice;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
	internal static partial class WindowFactory
	{
		/// <summary>
		/// The AnalogueInputParameterId entries that carry a GainCompensationResetterAttribute,
		/// computed once when the class is first used.
		/// </summary>
		private static readonly AnalogueInputParameterId[] resettableParameterIds = ((from entry in AttributeHelpers.GetFromEnumEntries<AnalogueInputParameterId, GainCompensationResetterAttribute>()
			where entry.Value != null
			select entry.Key)).ToArray();

		public static void JoinPane<T>(this T device) where T : IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO
		{
			device.GetDeviceParameter<MultiSwitchStateDeviceParameter>(DeviceParameterId.ResetGainCompensation).RegisterSwitchParameters(device.DanteDeviceIO.OfType<AudioInputChannel<AnalogueInputParameterId>>().SelectMany((AudioInputChannel<AnalogueInputParameterId> channel) => GetResetSwitches(channel)).ToArray<BoolDeviceParameter<bool>>());
		}
	}
}
