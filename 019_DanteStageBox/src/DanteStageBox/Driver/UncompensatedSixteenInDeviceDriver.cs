/*
 * Describes the 16-input Stagebox model, which has no outputs, as an
 * UncompensatedStageBoxDeviceDriver subclass with classification and specification attributes,
 * channel ranges and trace sources. Its nested Provider is bound to
 * UncompensatedSixteenInClassification and is the only caller of the private constructor. That
 * constructor passes the static ranges to the base and then runs FinishInit.
 */
using System.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.DanteStageBox.Driver.Diagnostics;
using PRIRORA.DanteStageBox.Driver.Models;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using System.ComponentModel.Composition;
using PRIRORA.TempestDante;
using System.Collections.Concurrent;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// The first StageBoxSpecification value matches InputChannelCount, and the second is 0, in
    /// line with the empty output range.
    /// </summary>
    [DeviceClassification("16 In Dante Stage Box", false)]
    [StageBoxSpecification(16, 0, 4, 4)]
    [StageBoxDeviceContracts]
    sealed class UncompensatedSixteenInDeviceDriver : UncompensatedStageBoxDeviceDriver
    {
        #region Constructors
 
        /// <summary>
        /// Built only through Provider.CreateDeviceDriver; the shape matches the 8 I/O driver, with only
        /// the counts and trace names changed.
        /// </summary>
        UncompensatedSixteenInDeviceDriver(DeviceDriverConstructionArgs args)
            : base(args, ChannelRanges)
        {
            PriroraAssert.Assert(args != null);
            FinishInit();
        }
        #endregion

        #region Privates
        static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedSixteenInDeviceDriver");
        static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedSixteenInDeviceDriver(info)", SourceLevels.Information);
        /// <summary>
        /// Inputs are sized from InputChannelCount, while the output range is built from zeros; as
        /// a static readonly field it is ready before the constructor passes it to the base.
        /// </summary>
        static readonly DanteChannelRanges ChannelRanges = new DanteChannelRanges(
                                                                                  new RangeSpecifier(InputChannelCount, 0),
                                                                                  new RangeSpecifier(0,0)
                                                                                 );
        #endregion

        /// <summary>
        /// The overrides return the static sources, so all instances share one error trace and one
        /// Information-level trace.
        /// </summary>
        public override SeverityTraceSource Trace { get { return trace; } }
        public override SeverityTraceSource InfoTrace { get { return infoTrace; } }

        #region Others
        public const ushort InputChannelCount = 16;

        internal sealed class Provider : StageBoxDeviceDriverFactory<UncompensatedSixteenInDeviceDriver>
        {
            internal Provider(UncompensatedSixteenInClassification deviceClassification) : base(deviceClassification) { }

            protected override DeviceDriverBase CreateDeviceDriver(DeviceDriverConstructionArgs args)
            {
                return new UncompensatedSixteenInDeviceDriver(args);
            }
        }
        #endregion
    }
}
