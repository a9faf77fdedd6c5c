/*
 * Abstract driver base keyed by CompensatedDeviceParameterId that gives devices a driver id ending
 * in ".Comp" and exposes operating-level and auto-pad parameters. After the base IO setup, it
 * takes the lower output audio collection, calls RemoveMenuItem on its inputs, and registers every
 * parameter from their RemoveServer sequences as switches of the Mix parameter.
 */
using System.Linq;
using DanteFacade;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.IODevice.OutputGain;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Control.OutputAutoMute;

namespace DanteStageBox.Driver
{
    abstract class FormTable :
        TemplateLoader<CompensatedDeviceParameterId>,
        IProvidesAnalogueGainConditioning
    {
        internal const string
            wrapperCollection = ".Comp";

        protected FormTable(DeviceDriverConstructionArgs constructionArgs, PRIRORA.TempestDante.DanteChannelRanges channelRanges) : base(constructionArgs, channelRanges)
        {
            
        }

        /// <summary>
        /// Appends ".Comp" to the converted Dante id, so this driver's id differs from the plain
        /// converted one.
        /// </summary>
        internal static string BuildDirectory(DeviceId deviceId) => DanteDeviceDriver.ConvertDanteDeviceIdToDriverId(deviceId) + wrapperCollection;

        protected override string BuildDeviceId(DeviceId danteDeviceId) => BuildDirectory(danteDeviceId);

        public IntDeviceParameter OperatingLevel => GetDeviceParameter<IntDeviceParameter>(CompensatedDeviceParameterId.OperatingLevel);

        public SwitchDeviceParameter AutoPadEnable => GetDeviceParameter<SwitchDeviceParameter>(CompensatedDeviceParameterId.AutoPad);

        protected override void BuildAndRegisterIO(Host netHost)
        {
            // Base registration runs first; the output collection is read only after it.
            base.BuildAndRegisterIO(netHost);

            var output = GetDeviceIOCollection(SubHostId.OutputAudioLower);

            output.Inputs.Cast<ActionStack>().RemoveMenuItem(this);

            CloseDevice(output);
        }

        public void CloseDevice(DeviceIOCollection ioCollection)
        {
            // Flattens each input's RemoveServer sequence into one; an input that is not a
            // BuilderType makes Cast throw while enumerating.
            var mixParams =
                from ctrl in ioCollection.Inputs.Cast<BuilderType>()
                from param in ctrl.RemoveServer
                select param;

            // ToArray runs the query once; with no inputs, an empty array is registered.
            GetDeviceParameter<LogicalOrDeviceParameter>(CompensatedDeviceParameterId.Mix).
                RegisterSwitchParameters(mixParams.ToArray());
        }

        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new ReferenceSite(DanteChannelRanges);
        }
    }
}
