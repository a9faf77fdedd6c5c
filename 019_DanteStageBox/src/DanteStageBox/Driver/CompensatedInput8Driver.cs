/*
 * Defines the driver for a compensated stage box model with eight audio inputs, declared with no
 * audio outputs and no GPIO in its specification attribute and channel ranges. The nested Provider
 * is the factory. It creates drivers through the private constructor, which gives the static
 * channel ranges to the compensated base class and then calls FinishInit. It also converts a Dante
 * device id into a driver id with the builder shared by the compensated models. All instances
 * share the same two static trace sources, one of them set to the Information level.
 */
using System.Diagnostics;
using DanteFacade;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.DanteStageBox.Driver.Models;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
    [StageBoxDeviceContracts]
    [StageBoxSpecification(audioInputCount: 8, audioOutputCount: 0, gpiInputCount: 0, gpiOutputCount: 0)]
    [DeviceClassification("8 I/O Dante Stage Box (Compensated)", false)]
    internal sealed class CompensatedInput8Driver :  CompensatedStageBoxDeviceDriver
    {
        /// <summary>
        /// Public constant that matches the 8 inputs in the specification attribute and in
        /// ChannelRanges; nothing in this class reads it.
        /// </summary>
        public const ushort CompInputCount = 8;

        private CompensatedInput8Driver( DeviceDriverConstructionArgs args) : base(args,ChannelRanges)
        {
            PriroraAssert.Assert(args!=null);
            // FinishInit is called only after the base constructor has already received args and
            // the channel ranges.
            FinishInit();
        }

        static readonly SeverityTraceSource trace =
            new SeverityTraceSource("DanteStageBox.Driver.Models.CompensatedEightInOutDeviceDriver");

        static readonly SeverityTraceSource infoTrace =
            new SeverityTraceSource("DanteStageBox.Driver.Models.CompensatedEightInOutDeviceDriver(info)", SourceLevels.Information);
        /// <summary>
        /// The first range is 8 to 8 and the second is 0 to 0. As a static field it exists before
        /// any constructor passes it to the base.
        /// </summary>
        private static readonly DanteChannelRanges ChannelRanges =
            new DanteChannelRanges(new RangeSpecifier(8, 8), new RangeSpecifier(0, 0));

        public override SeverityTraceSource Trace
        {
            get
            {
                return trace;
            }
        }

        public override SeverityTraceSource InfoTrace
        {
            get
            {
                return infoTrace;
            }
        }

        internal sealed class Provider : StageBoxDeviceDriverFactory<CompensatedInput8Driver>
        {
            internal Provider(CompensatedEightInOutClassification attribute) : base(attribute)
            {
            }

            protected override DeviceDriverBase CreateDeviceDriver(DeviceDriverConstructionArgs args)
            {

                return new CompensatedInput8Driver(args);
            }

            public override string  ConvertDanteDeviceIdToDriverDeviceId(DeviceId danteDeviceId)
            {
                // The sixteen-input compensated driver calls this same builder, so ids from both
                // models are formed the same way.
                return   CompensatedStageBoxDeviceDriver.BuildCompensatedDriverId(danteDeviceId);
            }
        }
    }
}
