/*
 * Drives the SB 32.24 B device on top of QueueService, which builds local ownership, Dante modules
 * and channel switches. After the base IO build, it links every analogue input to the device's
 * overload count parameter. It also gathers each input's switch parameters into the top-level
 * event LogicalOr parameter. The ClosePciture result is the ownership state parameter that
 * QueueService hands to each channel switch and Dante module it builds. The nested StoreManager
 * creates a new instance for each host slot.
 */
namespace SB_32_24.Driver
{
	using System.Diagnostics;
	using System.Linq;

	using PRIRORA.IODevice;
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

	/// <summary>
	/// QueueService reads the channel switch and Dante module counts from this attribute, and skips
	/// building either kind of IO when its count is zero.
	/// </summary>
	[SB_32_24_Specification(32, 0, 0, 0, 0, 0, 0, 0, ImplementsPriroraConMonProtocol = true)]
	[DeviceClassification("SB 32.24 B", false)]
	[DeviceContracts]
	internal sealed class BuilderTable : QueueService<CompensatedDeviceParameterId>
	{
		#region Fields

		/// <summary>
		/// Static, so every instance shares one debug trace source, exposed through Trace.
		/// </summary>
		private static readonly SeverityTraceSource safeProject = new SeverityTraceSource("SB_32_24.Driver.SB_32_24_B_DeviceDriver");

		private static readonly SeverityTraceSource informationDetector = new SeverityTraceSource("SB_32_24.Driver.SB_32_24_B_DeviceDriver(info)", SourceLevels.Information);

		#endregion

		#region Construction

		public BuilderTable(IHostsDevices host, ushort indexOnHost)
			:
			base(host, indexOnHost)
		{
		}

		#endregion

		#region Trace sources

		/// <summary>
		/// Get the Debug <see cref="SeverityTraceSource"/>
		/// </summary>
		public override SeverityTraceSource Trace
		{
			get { return safeProject; }
		}

		/// <summary>
		/// Get the Information <see cref="SeverityTraceSource"/>
		/// </summary>
		public override SeverityTraceSource InfoTrace
		{
			get { return informationDetector; }
		}

		#endregion

		#region IO building

		protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
		{
			return new DockingPaneProvider();
		}

		protected override void BuildAndRegisterIO(Host netHost)
		{
			base.BuildAndRegisterIO(netHost);

			var analogueIO = GetDeviceIOCollection(SubHostId.Analogue);

			// EditActivator and SelectGroup both cast every analogue input to ProjectConverter, so
			// an input of any other type makes Cast throw during the loop.
			EditActivator(analogueIO);
			SelectGroup(analogueIO);
		}

		#endregion

		#region Ownership

		protected override LocalOwnershipStateDeviceParameter ClosePciture()
		{
			return GetDeviceParameter<LocalOwnershipStateDeviceParameter>(CompensatedDeviceParameterId.LocalOwnershipStateDeviceParameter);
		}

		#endregion

		#region Device-specific parameter setup

		public void EditActivator(DeviceIOCollection deviceIOCollection)
		{
			PriroraAssert.Assert(deviceIOCollection != null);

			// Fetched with an as-cast, so each input receives null if the parameter stored under
			// this id is not an IntDeviceParameter.
			var theLogicalOr = ParametersById[CompensatedDeviceParameterId.OverloadCountDeviceParameterId] as IntDeviceParameter;
			foreach (var theAnalogueInput in deviceIOCollection.Inputs.Cast<ProjectConverter>())
			{
				theAnalogueInput.CheckClient(theLogicalOr);
			}
		}

		#endregion

		#region Device-specific parameter setup

		public void SelectGroup(DeviceIOCollection deviceIOCollection)
		{
			PriroraAssert.Assert(deviceIOCollection != null);

			// Flattens the SplitToolbox parameters of all inputs into one array, in input order;
			// with no inputs the array is empty.
			var inputSwitchesBoolDeviceParameters =
				deviceIOCollection.Inputs.Cast<ProjectConverter>().SelectMany(analogueInput => analogueInput.SplitToolbox).ToArray();

			// get the top-level LogicalOr control
			var theLogicalOr = GetDeviceParameter<LogicalOrDeviceParameter>(CompensatedDeviceParameterId.EventLogicalOrDeviceParameterId);

			// attach the collected BoolDeviceParameters to our device's top-level LogicalOr control
			theLogicalOr.RegisterSwitchParameters(inputSwitchesBoolDeviceParameters);
		}

		#endregion

		#region Nested class: StoreManager

		internal sealed class StoreManager : ActivityOptions<BuilderTable>
		{
			#region Construction

			internal StoreManager(SB_32_24_B_DeviceClassification source)
				:
				base(source)
			{
			}

			#endregion

			protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
			{
				return new BuilderTable(host, indexOnHost);
			}
		}

		#endregion
	}
}
