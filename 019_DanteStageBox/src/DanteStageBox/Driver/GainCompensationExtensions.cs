using System.Linq;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Extra methods for Stagebox device drivers that host analogue inputs.
    /// </summary>
    static class GainCompensationExtensions
    {
        /// <summary>
        /// Gets the AnalogueInputParameterIds that are attributed with a <see cref="GainCompensationResetterAttribute"/>.
        /// </summary>
        static readonly AnalogueInputParameterId[] GainCompensatingAnalogueInputParamIds =
            AttributeHelpers.GetFromEnumEntries<AnalogueInputParameterId, GainCompensationResetterAttribute>()
                            .Where(kvp => kvp.Value != null)
                            .Select(kvp => kvp.Key)
                            .ToArray();

        /// <summary>
        /// Registers the gain compensation parameters of all analogue inputs with the analogue inputs' <see cref="MultiSwitchStateDeviceParameter"/>.
        /// </summary>
        public static void RegisterGainCompensationParameters<T>(this T component)
        where T : IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO
        {
            // Only the bool parameters of the analogue inputs are registered; inputs of any other
            // type, and parameters of any other kind, are skipped.
            component.GetDeviceParameter<MultiSwitchStateDeviceParameter>(DeviceParameterId.RecalibrateAll)
                     .RegisterSwitchParameters(
                                               component.DanteDeviceIO.OfType<AudioInputChannel<AnalogueInputParameterId>>()
                                                        .SelectMany(input => GainCompensatingAnalogueInputParamIds.Select(id => input.GetDeviceParameter<DeviceParameter>(id)).OfType<BoolDeviceParameter<bool>>())
                                                        .ToArray()
                                              );
        }
    }
}
