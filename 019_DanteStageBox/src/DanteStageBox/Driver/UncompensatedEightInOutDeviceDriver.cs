/*
 * Describes the 8-input, 8-output Stagebox model as an UncompensatedStageBoxDeviceDriver subclass,
 * with its classification and specification attributes, channel ranges and trace sources. The
 * nested Provider is bound to UncompensatedEightInOutClassification. It creates the driver through
 * the private constructor, which passes the static channel ranges to the base and then calls
 * FinishInit.
 */
using System.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.DanteStageBox.Driver.Diagnostics;
using PRIRORA.DanteStageBox.Driver.Models;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using System.ComponentModel.Composition;
using PRIRORA.WelveZo.Annotations;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// The first two StageBoxSpecification values match InputChannelCount and OutputChannelCount
    /// declared below.
    /// </summary>
    [DeviceClassification("8 I/O Dante Stage Box", false)]
    [StageBoxSpecification(8, 8, 4, 4)]
    [StageBoxDeviceContracts]
    sealed class UncompensatedEightInOutDeviceDriver : UncompensatedStageBoxDeviceDriver
    {
        #region Constructors
 
        /// <summary>
        /// Built only through Provider.CreateDeviceDriver, since the constructor is private; FinishInit
        /// runs after the base constructor has taken ChannelRanges.
        /// </summary>
        UncompensatedEightInOutDeviceDriver(DeviceDriverConstructionArgs args)
            : base(args, ChannelRanges)
        {
            PriroraAssert.Assert(args != null);
            FinishInit();
        }
        #endregion

        #region Privates
        static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedEightInOutDeviceDriver");
        static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedEightInOutDeviceDriver(info)", SourceLevels.Information);
        /// <summary>
        /// A static readonly field is set before any instance is built, so the ranges exist when
        /// the constructor hands them to the base; each range is sized from the count constants.
        /// </summary>
        static readonly DanteChannelRanges ChannelRanges = new DanteChannelRanges(
                                                                                  new RangeSpecifier(InputChannelCount, 0),
                                                                                  new RangeSpecifier(OutputChannelCount, 0)
                                                                                 );
        #endregion

        /// <summary>
        /// Both trace properties return the static sources, so every instance of this model logs to
        /// the same two sources, the second at Information level.
        /// </summary>
        public override SeverityTraceSource Trace { get { return trace; } }

        public override SeverityTraceSource InfoTrace { get { return infoTrace; } }

        #region Others
        public const ushort InputChannelCount = 8;
        public const ushort OutputChannelCount = 8;

        /// <summary>
        /// The factory class that makes this driver for its classification; CreateDeviceDriver is the only
        /// place a UncompensatedEightInOutDeviceDriver is made.
        /// </summary>
        internal sealed class Provider : StageBoxDeviceDriverFactory<UncompensatedEightInOutDeviceDriver>
        {
            public Provider(UncompensatedEightInOutClassification deviceClassification) 
                : base(deviceClassification) { }

            protected override DeviceDriverBase CreateDeviceDriver(DeviceDriverConstructionArgs args)
            {
                return new UncompensatedEightInOutDeviceDriver(args);
            }
        }
        #endregion
    }
}
