/*
 * Defines the driver for an 8-input, 8-output stage box and the factory that creates it. The
 * private constructor is reachable only through the nested IconHelper, which is built with an
 * UncompensatedEightInOutClassification and whose JoinPane override constructs the driver from the
 * given arguments. The static trace sources and channel ranges are shared by every instance.
 */
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.DanteStageBox.Driver.Models;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice;

namespace DanteStageBox.Driver
{
	[DeviceClassification("8 I/O Dante Stage Box", false)]
	[StageBoxSpecification(8, 8, 4, 4)]
	[StageBoxDeviceContracts]
	internal sealed class OutlineSettings : ConditionInfo
	{
		public const ushort childSession = 8;

		public const ushort cancelCache = 8;

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedEightInOutDeviceDriver");

		private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedEightInOutDeviceDriver(info)", System.Diagnostics.SourceLevels.Information);

		/// <summary>
		/// Both ranges carry 8, matching the first two values of the StageBoxSpecification
		/// attribute.
		/// </summary>
		private static readonly DanteChannelRanges channelRanges = new DanteChannelRanges(new RangeSpecifier(8u, 0u), new RangeSpecifier(8u, 0u));

		public override SeverityTraceSource Trace => trace;

		public override SeverityTraceSource InfoTrace => infoTrace;

		private OutlineSettings(DeviceDriverConstructionArgs args)
			: base(args, channelRanges)
		{
			PriroraAssert.Assert(args != null);
			FinishInit();
		}

		internal sealed class IconHelper : DeploymentInvoker<OutlineSettings>
		{
			public IconHelper(UncompensatedEightInOutClassification classification)
				: base(classification)
			{
			}

			protected override DeviceDriverBase JoinPane(DeviceDriverConstructionArgs args)
			{
				return new OutlineSettings(args);
			}
		}
	}
}
