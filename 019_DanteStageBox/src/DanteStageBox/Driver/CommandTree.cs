/*
 * Registers boolean parameters with a device's MacroState3 multi-switch parameter as its switch
 * parameters. These come from every analogue input channel and match the enum entries tagged with
 * GainCompensationResetterAttribute. The tagged ids are collected once by reflection into a static
 * array. ProcessContext is an extension method that fetches each channel's parameters for those
 * ids and flattens them into one array.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;
using System.Linq;

namespace DanteStageBox.Driver
{
    internal static class CommandTree
    {
        /// <summary>
        /// Only entries whose attribute lookup returned a value survive the filter, so untagged
        /// enum members are left out; an enum with no tagged entries gives an empty array.
        /// </summary>
        private static readonly AnalogueInputParameterId[]
            gainCompensationResetterIds = AttributeHelpers
                .GetFromEnumEntries<AnalogueInputParameterId, GainCompensationResetterAttribute>()
                .Where( c => c.Value != null ).Select( c => c.Key ).ToArray();

        public static void ProcessContext
            <TDevice>
            ( this TDevice device )
                where TDevice :
                    IHostsAccessibleDeviceParameters<DeviceParameterId>
                    , IHostsDanteDeviceIO
        {
            // Channels that are not AudioInputChannel<AnalogueInputParameterId> contribute
            // nothing. The cast requires AssociateParameterArray to return a
            // BoolDeviceParameter<bool>[] for those ids.
            device
            .GetDeviceParameter<MultiSwitchStateDeviceParameter>( DeviceParameterId.MacroState3 )
            .RegisterSwitchParameters
                (
                    device.DanteDeviceIO
                    .OfType<AudioInputChannel<AnalogueInputParameterId>>()
                    .SelectMany
                        ( c => ( BoolDeviceParameter<bool>[] )c.AssociateParameterArray( gainCompensationResetterIds ) )
                        .ToArray()
                );
        }
    }
}
