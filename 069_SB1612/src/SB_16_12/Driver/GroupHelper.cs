/*
 * Drives the device classified as "SB 16.12 B", with parameters keyed by
 * CompensatedDeviceParameterId. After the base class builds its IO, the driver takes the
 * analogue-inputs topology collection. It passes the channel-identify parameter to each input and
 * gathers every input's OpenImage switches into the single logical-OR SignalOverloadFlag
 * parameter. The nested builder is the factory that creates one driver per host index. Ownership
 * state is read from the analogue-output ownership-status parameter.
 */
using System.Diagnostics;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.SB_16_12;
using PRIRORA.SB_16_12.Annotations;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SB_16_12.Domains;
using PRIRORA.SB_16_12.Driver;
using PRIRORA.IODevice.Parameter;

namespace SB_16_12.Driver
{
    [DeviceClassification("SB 16.12 B", false)]
    [SB_16_12_Specification(16, 0, 0, 0, 0, 0, 0, ImplementsPriroraConMonProtocol = true)]
    [DeviceContracts]
    internal sealed class GroupHelper : MenuItemQueue<CompensatedDeviceParameterId>
    {
        public GroupHelper(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
        }


        /// <summary>
        /// Static, so all instances of this driver share one trace source; the info source below is
        /// created at SourceLevels.Information.
        /// </summary>
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_B_DeviceDriver");
        private static readonly SeverityTraceSource InfoTraceSource = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_B_DeviceDriver(info)", SourceLevels.Information);

        public override SeverityTraceSource Trace => TraceSource;

        public override SeverityTraceSource InfoTrace => InfoTraceSource;

        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder() => new DomainSettings();

        #region Internal Device Types

        internal sealed class DeviceIdentityBuilder : FunctionEditor<GroupHelper>
        {
            internal DeviceIdentityBuilder(SB_16_12_B_DeviceClassification classification)
                : base(classification)
            {
            }

            /// <summary>
            /// Factory hook: each call builds a new driver bound to the given host and index.
            /// </summary>
            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) => new GroupHelper(host, indexOnHost);
        }

        #endregion

        #region DeviceIOCollections

        /// <summary>
        /// Links identify and the overload flag of the analogue inputs topology.
        /// </summary>
        protected override void BuildAndRegisterIO(Host host)
        {
            // The base call comes first and the topology collection is looked up afterwards; both
            // helpers assert that it is not null.
            base.BuildAndRegisterIO(host);

            var topology = GetDeviceIOCollection(SubHostId.AnalogueInputsTopology);
            DisposeVector(topology);
            SelectPath(topology);
        }

        protected override LocalOwnershipStateDeviceParameter ConnectActivity() => GetDeviceParameter<LocalOwnershipStateDeviceParameter>(CompensatedDeviceParameterId.AnalogueOutputOwnershipStatus);

        #endregion

        #region AnalogueOutputIOCollection helpers

        public void DisposeVector(DeviceIOCollection collection)
        {
            PriroraAssert.Assert(collection != null);

            // The `as` cast yields null instead of throwing when the stored parameter is not an
            // IntDeviceParameter, and that same value is handed to every input.
            var parameterDevice = ParametersById[CompensatedDeviceParameterId.IdentifyAnalogueOutputChannels] as IntDeviceParameter;

            // The typed foreach casts each input to SymbolTable, so an input of any other type
            // throws InvalidCastException here.
            foreach (SymbolTable input in collection.Inputs)
            {
                input.ExitStub(parameterDevice);
            }
        }

        public void SelectPath(DeviceIOCollection collection)
        {
            PriroraAssert.Assert(collection != null);

            // SelectMany flattens the OpenImage switches of all inputs into one array; an empty
            // Inputs collection registers an empty array.
            BoolDeviceParameter<bool>[] parameters = collection.Inputs.Cast<SymbolTable>().SelectMany(x => x.OpenImage).ToArray<BoolDeviceParameter<bool>>();

            GetDeviceParameter<LogicalOrDeviceParameter>(CompensatedDeviceParameterId.SignalOverloadFlag).RegisterSwitchParameters(parameters);
        }

        #endregion
    }
}
