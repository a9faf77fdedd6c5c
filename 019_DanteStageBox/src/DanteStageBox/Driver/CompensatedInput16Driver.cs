/*
 * Defines the driver for a compensated stage box model with sixteen audio inputs and no audio
 * outputs or GPIO, as both its specification attribute and its channel ranges state. The nested
 * Provider is the factory. It builds drivers through the private constructor, which passes the
 * static channel ranges to the compensated base class and then calls FinishInit. It also turns a
 * Dante device id into a driver id with the shared compensated-id builder. Every instance of this
 * driver reports through the same two static trace sources.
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
    [StageBoxSpecification(audioInputCount: 16, audioOutputCount: 0, gpiInputCount: 0, gpiOutputCount: 0)]
    [DeviceClassification("16 In Dante Stage Box (Compensated)", false)]
    internal sealed class CompensatedInput16Driver : CompensatedStageBoxDeviceDriver
    {
        /// <summary>
        /// Public constant that matches the 16 inputs in the specification attribute and in
        /// ChannelRanges; nothing in this class reads it.
        /// </summary>
        public const ushort CompInputCount = 16;

        private CompensatedInput16Driver( DeviceDriverConstructionArgs args) : base(args,ChannelRanges)
        {
            PriroraAssert.Assert(args!=null);

            // FinishInit is called from this sealed class's constructor, after the base
            // constructor has already run with the channel ranges.
            FinishInit();
        }

        static readonly SeverityTraceSource trace =
            new SeverityTraceSource("DanteStageBox.Driver.Models.CompensatedSixteenInDeviceDriver");

        static readonly SeverityTraceSource infoTrace =
            new SeverityTraceSource("DanteStageBox.Driver.Models.CompensatedSixteenInDeviceDriver(info)", SourceLevels.Information);

        /// <summary>
        /// The first range is 16 to 16 and the second is 0 to 0. Being static, it is initialised
        /// before the first constructor call hands it to the base.
        /// </summary>
        private static readonly DanteChannelRanges ChannelRanges =
            new DanteChannelRanges(new RangeSpecifier(16, 16), new RangeSpecifier(0, 0));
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

        internal sealed class Provider : StageBoxDeviceDriverFactory<CompensatedInput16Driver>
        {
            internal Provider(CompensatedSixteenInClassification attribute) : base(attribute)
            {
            }

            protected override DeviceDriverBase CreateDeviceDriver(DeviceDriverConstructionArgs args )
            {

                return new CompensatedInput16Driver(args);
            }

            public override string ConvertDanteDeviceIdToDriverDeviceId(DeviceId danteDeviceId)
            {
                // The eight-input compensated driver uses this same builder, so both models derive
                // driver ids from Dante ids in the same way.
                return CompensatedStageBoxDeviceDriver.BuildCompensatedDriverId( danteDeviceId);
            }
        }
    }
}
