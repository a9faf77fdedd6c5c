/*
 * Defines the channel types used by the sixteen-input stage box driver, along with the MEF parts
 * they depend on. Each channel class nests a shared, exported lookup that maps its parameter ids
 * to factory types, and returns one static trace source from Trace. GPI inputs and outputs are
 * built in batches by static Create methods. PSU and temperature channels are built by nested
 * Factory classes. ParameterRangeBuilderProvider passes the imported ParameterRangeBuilder into
 * these builders.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Driver;

namespace DanteStageBox.Driver
{
    sealed class GpiInputDeviceIO : DanteDeviceIO<GpiInputParameterId>
    {

        /// <summary>
        /// Exported as a shared MEF part under the non-generic ParameterFactoryLookup contract, so
        /// a container holds one instance of it alongside the other lookups here.
        /// </summary>
        [PartCreationPolicy(CreationPolicy.Shared)]
        [Export(typeof(ParameterFactoryLookup))]
        internal sealed class GpiInputParameterFactoryLookup : ParameterFactoryLookup<GpiInputParameterId>
        {
            /// <summary>
            /// Static and keyed by parameter id: GPI inputs expose only Switch, and
            /// SwitchParameterFactory builds it.
            /// </summary>
            private static readonly Dictionary<GpiInputParameterId, Type> parameterFactories = new Dictionary<GpiInputParameterId, Type>
            {
                { GpiInputParameterId.Switch, typeof(SwitchParameterFactory) }
            };
            protected override Dictionary<GpiInputParameterId, Type> ParameterFactories { get { return parameterFactories; } }
        }

        /// <summary>
        /// Built once per type and shared by every GpiInputDeviceIO through Trace.
        /// </summary>
        private static readonly SeverityTraceSource trace = SeverityTraceSource.Build<GpiInputDeviceIO>(true);

        /// <summary>
        /// Private, so channels come only from Create; the domains builder gets the slot, the
        /// channel number and IoStyle.Input.
        /// </summary>
        private GpiInputDeviceIO(Slot slot, int channel, ParameterRangeBuilder rangeBuilder) : base(new GpiChannelDomainsBuilder(slot, channel, IoStyle.Input), rangeBuilder) { }

        public static GpiInputDeviceIO[] Create(ParameterRangeBuilderProvider rangeBuilderProvider, Slot slot, ushort count)
        {
            // Channels are numbered from 1, so a count of 4 yields channels 1, 2, 3 and 4, and a
            // count of 0 yields an empty array; ToArray runs the lambda at once, reading the
            // provider's RangeBuilder for each channel.
            return Enumerable.Range(1, count).Select(c => new GpiInputDeviceIO(slot, c, rangeBuilderProvider.RangeBuilder)).ToArray();
        }
        public override SeverityTraceSource Trace
        {
            get { return trace; }
        }
    }

    sealed class GpiOutputDeviceIO : DanteDeviceIO<GpiOutputParameterId>
    {
        [PartCreationPolicy(CreationPolicy.Shared)]
        [Export(typeof(ParameterFactoryLookup))]
        internal sealed class GpiOutputParameterFactoryLookup : ParameterFactoryLookup<GpiOutputParameterId>
        {
            private static readonly Dictionary<GpiOutputParameterId, Type> parameterFactories = new Dictionary<GpiOutputParameterId, Type>
            {
                { GpiOutputParameterId.Switch, typeof(SwitchParameterFactory) }
            };
            protected override Dictionary<GpiOutputParameterId, Type> ParameterFactories { get { return parameterFactories; } }
        }
        private static readonly SeverityTraceSource trace = SeverityTraceSource.Build<GpiOutputDeviceIO>(true);

        /// <summary>
        /// Mirrors the input class but passes IoStyle.Output, and Create numbers the channels from
        /// 1 in the same way.
        /// </summary>
        private GpiOutputDeviceIO(Slot slot, int channel, ParameterRangeBuilder rangeBuilder) : base(new GpiChannelDomainsBuilder(slot, channel, IoStyle.Output), rangeBuilder) { }

        public static GpiOutputDeviceIO[] Create(ParameterRangeBuilderProvider rangeBuilderProvider, Slot slot, ushort count)
        {
            return Enumerable.Range(1, count).Select(c => new GpiOutputDeviceIO(slot, c, rangeBuilderProvider.RangeBuilder)).ToArray();
        }
        public override SeverityTraceSource Trace
        {
            get { return trace; }
        }
    }
    class PsuDeviceIO : DanteDeviceIO<PsuParameterId>
    {

        [PartCreationPolicy(CreationPolicy.Shared)]
        [Export(typeof(ParameterFactoryLookup))]
        internal sealed class PsuParameterFactoryLookup : ParameterFactoryLookup<PsuParameterId>
        {
            /// <summary>
            /// The PSU exposes a single Fault parameter, which is handled as a switch like the GPI
            /// channels.
            /// </summary>
            private static readonly Dictionary<PsuParameterId, Type> parameterFactories = new Dictionary<PsuParameterId, Type>
            {
                { PsuParameterId.Fault,typeof(SwitchParameterFactory)}
            };
            protected override Dictionary<PsuParameterId, Type> ParameterFactories { get { return parameterFactories; } }
        }

        private static readonly SeverityTraceSource trace = SeverityTraceSource.Build<PsuDeviceIO>(true);
        /// <summary>
        /// Private, so PSU channels are created only through the nested Factory.
        /// </summary>
        private PsuDeviceIO(Slot slot, int channel, ParameterRangeBuilder rangeBuilder) : base(new DeviceIODomainsBuilder(slot, channel, 1, IoStyle.Input, Signals._1, 1), rangeBuilder) { }

        public override SeverityTraceSource Trace
        {
            get { return trace; }
        }

        public sealed class Factory : DiskQueue<PsuDeviceIO>
        {
            /// <summary>
            /// A nested class can reach the private constructor, which is why PSU channels are
            /// built here.
            /// </summary>
            protected override PsuDeviceIO CloseDevice(Slot slot, int channel, ParameterRangeBuilder rangeBuilder)
            {
                return new PsuDeviceIO(slot, channel, Resources.ProcessDevice);
            }
        }
    }
    class TemperatureSensorDeviceIO : DanteDeviceIO<TemperatureSensorParameterId>
    {

        [PartCreationPolicy(CreationPolicy.Shared)]
        [Export(typeof(ParameterFactoryLookup))]
        internal sealed class TemperatureSensorParameterFactoryLookup : ParameterFactoryLookup<TemperatureSensorParameterId>
        {
            /// <summary>
            /// TemperatureF is the only parameter, and IntParameterFactory builds it rather than a
            /// switch factory.
            /// </summary>
            private static readonly Dictionary<TemperatureSensorParameterId, Type> parameterFactories = new Dictionary<TemperatureSensorParameterId, Type>
            {
                { TemperatureSensorParameterId.TemperatureF,typeof(IntParameterFactory)}
            };
            protected override Dictionary<TemperatureSensorParameterId, Type> ParameterFactories { get { return parameterFactories; } }
        }

        private static readonly SeverityTraceSource trace = SeverityTraceSource.Build<TemperatureSensorDeviceIO>(true);
        public TemperatureSensorDeviceIO(Slot slot, int channel, ParameterRangeBuilder rangeBuilder) : base(new DeviceIODomainsBuilder(slot, channel, 1, IoStyle.Input, Signals._1, 1), rangeBuilder) { }
        public override SeverityTraceSource Trace
        {
            get { return trace; }
        }

        public sealed class Factory : DiskQueue<TemperatureSensorDeviceIO>
        {
            protected override TemperatureSensorDeviceIO CloseDevice(Slot slot, int channel, ParameterRangeBuilder rangeBuilder)
            {
                return new TemperatureSensorDeviceIO(slot, channel, Resources.ProcessDevice);
            }
        }
    }
    /// <summary>
    /// Exported and shared, so every importer in a container receives the same provider and
    /// therefore the same range builder.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    class ParameterRangeBuilderProvider
    {
        /// <summary>
        /// MEF sets this field after construction, so RangeBuilder is null until the part is
        /// composed; the import accepts only a shared ParameterRangeBuilder.
        /// </summary>
        [Import(RequiredCreationPolicy = CreationPolicy.Shared)]
        private ParameterRangeBuilder rangeBuilder;

        public ParameterRangeBuilder RangeBuilder
        {
            get { return rangeBuilder; }
        }



    }

    /// <summary>
    /// The classification text below is the same string as SixteenInStageBoxClassification.Title.
    /// </summary>
    [StageBoxSpecification((ushort)16,(ushort)0)]
    [PRIRORA.NetworkTypes.IODevice.DeviceClassificationAttribute("16 In Dante Stage Box", false)]
    sealed class SixteenInStageBox : ToolboxLayout
    {   
        /// <summary>
        /// Passes the host, the device's index on that host and the shared provider straight to
        /// ToolboxLayout.
        /// </summary>
        internal SixteenInStageBox(IHostsDevices host, ushort indexOnHost, ParameterRangeBuilderProvider rangeBuilderProvider ) : base(host,indexOnHost,rangeBuilderProvider) { }
    }
}
