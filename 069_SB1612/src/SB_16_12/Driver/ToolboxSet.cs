/*
 * Driver for the "SB 16.12 B" device, built on ConditionOptions and keyed by
 * CompensatedDeviceParameterId, with its IO built by StubProvider. After the base build,
 * BuildAndRegisterIO reads the control-data IO collection and makes two links. EditActivator gives
 * each input the device sample-rate parameter, and SelectGroup registers every input's
 * SplitToolbox switches with the Rehearse parameter. The collection is used only during that build
 * and is not kept, and no routing or sample-rate events are handled here. The nested TemplateTable
 * is the factory that creates instances.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SB_16_12;
using PRIRORA.SB_16_12.Annotations;
using PRIRORA.SB_16_12.Driver;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using IntDeviceParameter = PRIRORA.TempestDante.IODevice.Control.IntDeviceParameter;
using DeviceIOCollection = PRIRORA.IODevice.DeviceIOCollection;

namespace SB_16_12.Driver
{
    /// <summary>
    /// SB_16_12 B device driver.
    /// </summary>
    [DeviceContracts]
    [DeviceClassification("SB 16.12 B", false)]
    [SB_16_12_Specification(16, 0, 0, 0, 0, 0, 0, ImplementsPriroraConMonProtocol = true)]
    internal sealed class ToolboxSet :
        ConditionOptions<CompensatedDeviceParameterId>
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_B_DeviceDriver");
        private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_B_DeviceDriver(info)", SourceLevels.Information);

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolboxSet"/> class.
        /// </summary>
        /// <param name="host">Device host.</param>
        /// <param name="indexOnHost">Index of device on host.</param>
        public ToolboxSet(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
        }

        /// <inheritdoc />
        public override SeverityTraceSource Trace
        {
            get { return ToolboxSet.trace; }
        }

        /// <inheritdoc />
        public override SeverityTraceSource InfoTrace
        {
            get { return ToolboxSet.infoTrace; }
        }

        /// <inheritdoc />
        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new StubProvider();
        }

        /// <inheritdoc />
        protected override void BuildAndRegisterIO(Host netHost)
        {
            base.BuildAndRegisterIO(netHost);

            // Kept in a local because nothing after the build needs the collection again.
            var set = this.GetDeviceIOCollection(SubHostId.DeviceControlData);

            // Sample-rate links are set first, then the Rehearse switches are registered.
            this.EditActivator(set);
            this.SelectGroup(set);
        }

        /// <inheritdoc />
        protected override LocalOwnershipStateDeviceParameter ClosePciture()
        {
            // Supplies the Ownership parameter to the base class from this device's own parameter
            // ID set.
            return GetDeviceParameter<LocalOwnershipStateDeviceParameter>(CompensatedDeviceParameterId.Ownership);
        }

        /// <summary>
        /// Sets all input parameter sets.
        /// </summary>
        public void EditActivator(DeviceIOCollection set)
        {
            PriroraAssert.Assert(set != null);

            // Because of the `as` cast, a parameter of another type gives null, and each input
            // then receives null.
            var sampleRateParameter = this.ParametersById[CompensatedDeviceParameterId.SampleRate] as IntDeviceParameter;
            // Cast throws InvalidCastException if any input is not a PluginStream.
            foreach (var input in set.Inputs.Cast<PluginStream>())
                input.CheckClient(sampleRateParameter);
        }

        /// <summary>
        /// Sets all output parameter sets.
        /// </summary>
        public void SelectGroup(DeviceIOCollection set)
        {
            PriroraAssert.Assert(set != null);

            // Only input switches are gathered, and one input can contribute several. No output
            // flags feed Rehearse for this device.
            var switchParameters =
                set.Inputs.Cast<PluginStream>().SelectMany(input => input.SplitToolbox).ToArray();

            // Rehearse combines the gathered switches as a logical OR.
            this.GetDeviceParameter<LogicalOrDeviceParameter>(CompensatedDeviceParameterId.Rehearse)
                .RegisterSwitchParameters(switchParameters);
        }

        #region Nested type: TemplateTable

        /// <summary>
        /// Factory used by IconManager, whose CreateDevice builds a ToolboxSet for a given host and
        /// index.
        /// </summary>
        internal sealed class TemplateTable :
            IconManager<ToolboxSet>
        {
            internal TemplateTable(SB_16_12_B_DeviceClassification categories)
                : base(categories)
            {
            }

            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
            {
                return new ToolboxSet(host, indexOnHost);
            }
        }
        #endregion
    }
}
