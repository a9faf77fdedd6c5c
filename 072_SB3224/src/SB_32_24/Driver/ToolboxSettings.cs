/*
 * Device driver for the "SB 32.24 B" classification, keyed by CompensatedDeviceParameterId and
 * created by its nested factory. Its IO build runs the base build and then hands the Io
 * collection's inputs the device's sensitivity parameter. SelectPath gathers the inputs' latching
 * flags into a logical-or clipping parameter.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SB_32_24;
using PRIRORA.SB_32_24.Annotations;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;

namespace SB_32_24.Driver
{
	[SB_32_24_Specification(32, 0, 0, 0, 0, 0, 0, 0, ImplementsPriroraConMonProtocol = true)]
	[DeviceContracts]
	[DeviceClassification("SB 32.24 B", false)]
	internal sealed class ToolboxSettings : ComponentQueue<CompensatedDeviceParameterId>
	{
		/// <summary>
		/// Factory whose CreateDevice override builds one ToolboxSettings for a given host and
		/// index on that host.
		/// </summary>
		internal sealed class ResourceDictionary : ControlDesigner<ToolboxSettings>
		{
			internal ResourceDictionary(SB_32_24_B_DeviceClassification architecture) : base(architecture)
			{
			}

			protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
			{
				return new ToolboxSettings(host, indexOnHost);
			}
		}

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_32_24.Driver.SB_32_24_B_DeviceDriver");

		private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("SB_32_24.Driver.SB_32_24_B_DeviceDriver(info)", System.Diagnostics.SourceLevels.Information);

		public override SeverityTraceSource Trace => trace;

		public override SeverityTraceSource InfoTrace => infoTrace;

		public ToolboxSettings(IHostsDevices host, ushort indexOnHost)
			: base(host, indexOnHost)
		{
		}

		protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
		{
			return new DirectoryTree();
		}

		/// <summary>
		/// The base build must run first so that the Io collection exists before the inputs are
		/// passed the sensitivity parameter.
		/// </summary>
		protected override void BuildAndRegisterIO(Host netHost)
		{
			base.BuildAndRegisterIO(netHost);
			DeviceIOCollection deviceIOCollection = base.GetDeviceIOCollection(SubHostId.Io);
			DisposeVector(deviceIOCollection);
		}

		protected override LocalOwnershipStateDeviceParameter ConnectActivity()
		{
			return base.GetDeviceParameter<LocalOwnershipStateDeviceParameter>(CompensatedDeviceParameterId.OwnershipState);
		}

		/// <summary>
		/// The "as" cast yields null if the parameter is not an IntDeviceParameter. Cast throws
		/// InvalidCastException if an input is not an ImageFactory.
		/// </summary>
		public void DisposeVector(DeviceIOCollection collection)
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(collection != null);
			IntDeviceParameter sensitivityParameter = base.ParametersById[CompensatedDeviceParameterId.AnalogueInputSensitivity] as IntDeviceParameter;
			foreach (ImageFactory input in Enumerable.Cast<ImageFactory>((System.Collections.IEnumerable)collection.Inputs))
			{
				input.ExitStub(sensitivityParameter);
			}
		}

		public void SelectPath(DeviceIOCollection collection)
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(collection != null);
			// The cast to IEnumerable of BoolDeviceParameter relies on IEnumerable covariance, and
			// SelectMany collects every latching flag of every input.
			BoolDeviceParameter<bool>[] clippingFlags = Enumerable.ToArray<BoolDeviceParameter<bool>>((IEnumerable<BoolDeviceParameter<bool>>)Enumerable.SelectMany<ImageFactory, LatchingFlagDeviceParameter>(Enumerable.Cast<ImageFactory>((System.Collections.IEnumerable)collection.Inputs), (ImageFactory input) => input.OpenImage));
			base.GetDeviceParameter<LogicalOrDeviceParameter>(CompensatedDeviceParameterId.AnalogueInputClippingDetectAny).RegisterSwitchParameters(clippingFlags);
		}
	}
}
