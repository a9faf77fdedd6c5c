/*
 * Concrete compensated 16-input driver. It supplies fixed channel ranges and trace sources to the
 * shared base, which builds and wires the IO. Because the constructor is private, instances are
 * created only through the nested factory's ProcessContext. The class attributes declare the
 * model's specification and classification.
 */
using System.Diagnostics;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.DanteStageBox.Driver.Models;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;
using DanteFacade;

namespace PRIRORA.DanteStageBox.Driver
{

    /// <summary>
    /// <see cref="IODevice.DeviceDriverBase"/> implementation for Dante Stage Box 16 In (Compensated) driver.
    /// </summary>
    /// <remarks>
    /// Use the static methods to create driver instances.
    /// </remarks>
    [StageBoxSpecification(numGpiInputs: 16, numGpiOutputs: 0, numAnalogOutputs: 0, numAnalogueInputs: 0)]
    [DeviceClassification("16 In Dante Stage Box (Compensated)", false)]
    [StageBoxDeviceContracts]
    internal sealed class ServerCollection : ControlService
    {
        /// <summary>
        /// The number of analogue input channels (of the Dante Stage Box 16 In driver).
        /// 16!
        /// </summary>
        public const ushort colorHeader = 16;

        #region Construction

        /// <summary>
        /// Static, so all instances of this model share one trace source.
        /// </summary>
        private static readonly SeverityTraceSource _trace =
            new SeverityTraceSource("DanteStageBox.Driver.Models.CompensatedSixteenInDeviceDriver");

        /// <summary>
        /// This is a second source that is created at Information level.
        /// </summary>
        private static readonly SeverityTraceSource infoTrace =
            new SeverityTraceSource("DanteStageBox.Driver.Models.CompensatedSixteenInDeviceDriver(info)", SourceLevels.Information);

        /// <summary>
        /// The first range starts at channel id 16 and spans 16 channels. The second range is
        /// empty, with start 0 and count 0.
        /// </summary>
        private static readonly DanteChannelRanges driverRange =
            new DanteChannelRanges(new RangeSpecifier(firstChannelId: 16, channelCount: 16),
                new RangeSpecifier(firstChannelId: 0, channelCount: 0));

        /// <summary>
        /// The base constructor runs with driverRange before the assertion and FinishInit, so
        /// FinishInit sees a fully constructed base.
        /// </summary>
        private ServerCollection(DeviceDriverConstructionArgs constructionArgs)
            : base(constructionArgs, driverRange)
        {
            PriroraAssert.Assert(constructionArgs != null);

            FinishInit();
        }

        #endregion

        /// <summary>
        /// This nested factory is the only code in the file that can reach the private constructor.
        /// </summary>
        internal sealed class AssistantSerializer : ContextFactory<ServerCollection>
        {
            internal AssistantSerializer(CompensatedSixteenInClassification driverClassification)
                : base(driverClassification)
            {
            }

            /// <summary>
            /// Each call creates a new, separate driver instance from the given arguments.
            /// </summary>
            protected override DeviceDriverBase ProcessContext(DeviceDriverConstructionArgs args)
            {
                return new ServerCollection(args);
            }

            /// <summary>
            /// Conversion is delegated unchanged to the inherited ShowMenuItem.
            /// </summary>
            public override string ConvertDanteDeviceIdToDriverDeviceId(DeviceId danteDeviceId)
            {
                return ShowMenuItem(danteDeviceId);
            }
        }

        #region DeviceDriverBase members

        /// <summary>
        /// Gets the <see cref="SeverityTraceSource" /> used for tracing.
        /// </summary>
        public override SeverityTraceSource Trace
        {
            get
            {
                return _trace;
            }
        }

        public override SeverityTraceSource InfoTrace
        {
            get
            {
                return infoTrace;
            }
        }

        #endregion
    }
}
