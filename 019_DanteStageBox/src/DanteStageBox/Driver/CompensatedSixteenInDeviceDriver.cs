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
    /// <summary>
    /// This device driver controls the operation of an 16-in/0-out
    /// compensated Stage Box.
    /// </summary>
    [StageBoxDeviceContracts]
    [StageBoxSpecification(CompensatedSixteenInDeviceDriver.childSession, 0, 0, 0)]
    [DeviceClassification(@"16 In Dante Stage Box (Compensated)", false)]
    internal sealed class CompensatedSixteenInDeviceDriver : FormTable
    {
        /// <summary>The number of channels provided by this stage box.</summary>
        public const ushort childSession = 16;

        /// <summary>
        /// The trace name includes the Models namespace even though the class lives in
        /// DanteStageBox.Driver, so trace configuration has to use this name.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource(@"DanteStageBox.Driver.Models.CompensatedSixteenInDeviceDriver");

        /// <summary>
        /// This source logs at Information level independently of the main trace source.
        /// </summary>
        private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource(@"DanteStageBox.Driver.Models.CompensatedSixteenInDeviceDriver(info)", SourceLevels.Information);

        /// <summary>
        /// This reserves exactly 16 Dante channels in the first range (minimum and maximum both 16)
        /// and none in the second. It is shared by every instance of this driver.
        /// </summary>
        private static readonly DanteChannelRanges channelRanges = new DanteChannelRanges(
            new RangeSpecifier(CompensatedSixteenInDeviceDriver.childSession, CompensatedSixteenInDeviceDriver.childSession),
            new RangeSpecifier(0, 0));

        /// <summary>
        /// The constructor is private, so only the nested factory creates drivers.
        /// </summary>
        private CompensatedSixteenInDeviceDriver(DeviceDriverConstructionArgs args)
            : base(args, channelRanges)
        {
            // args has already been passed to the base constructor before this check runs.
            PriroraAssert.Assert(args != null);
            // FinishInit runs last, after the base class has set up the channel ranges.
            FinishInit();
        }

        /// <summary>
        /// The trace source used by this device driver.
        /// </summary>
        public override SeverityTraceSource Trace
        {
            get { return trace; }
        }

        /// <summary>
        /// The information trace source used by this device driver.
        /// </summary>
        public override SeverityTraceSource InfoTrace
        {
            get { return infoTrace; }
        }

        /// <summary>
        /// Constructs local device drivers for this model.
        /// </summary>
        internal sealed class ConditionScope : DeploymentInvoker<CompensatedSixteenInDeviceDriver>
        {
            /// <summary>
            /// Constructs a factory for the specified <paramref name="classification"/>.
            /// </summary>
            /// <param name="classification"></param>
            internal ConditionScope(CompensatedSixteenInClassification classification)
                : base(classification)
            {
            }

            /// <summary>
            /// Creates a device driver from the specified construction arguments.
            /// </summary>
            /// <param name="args"></param>
            /// <returns></returns>
            protected override DeviceDriverBase JoinPane(DeviceDriverConstructionArgs args)
            {
                // Each call creates a new driver, and disposal belongs to the caller.
                return new CompensatedSixteenInDeviceDriver(args);
            }

            /// <summary>
            /// Converts the specified Dante <paramref name="danteDeviceId"/> into a device I.D.
            /// for use by this driver.
            /// </summary>
            /// <param name="danteDeviceId">
            /// The discovered device I.D.
            /// </param>
            /// <returns>
            /// The internal identifier to use for the specified <paramref name="danteDeviceId"/>.
            /// </returns>
            public override string ConvertDanteDeviceIdToDriverDeviceId(DeviceId danteDeviceId)
            {
                // This uses the same device ID mapping as the other stage box models, so the same
                // hardware maps to the same driver ID.
                return FormTable.BuildDirectory(danteDeviceId);
            }
        }
    }
}
