/*
 * Manages one Dante network device as an abstract base over DeviceDriverBase. When the base
 * registers IO, it builds collections of device IO for each sub host: audio, GPI, temperature,
 * PSU, fan, AES, diagnostic events and misc. It tracks browsed properties, which set the device ID
 * and name, and derives online state from the node network status. A DanteRoutingDeviceHost
 * created in the constructor supplies routing channel mapping, sample rate and network
 * connections, and its change event feeds settings and connection notifications. A
 * ConMonDeviceHost, set by subclasses, receives online condition state and device IDs. Settings
 * capture and apply snapshots of device parameters and channels, with renames blocked while they
 * are applied.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Routing;
using PRIRORA.TempestDante.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using DanteFacade;
using DanteFacade.ConMon;
using Snapshot = PRIRORA.IODevice.Snapshotting.Snapshot;
using Client = PRIRORA.DanteDotNet.ConMon.Client;

namespace PRIRORA.TempestDante.IODevice
{
	public abstract class DanteDeviceDriver : DeviceDriverBase, IHostsDanteDeviceIO, IProvidesMeteredComponents, IHasNetworkInterfaces
	{
		#region Constants

		/// <summary>
		/// Marks a composite device ID; GetBaseDeviceId cuts IDs with this ending back to the text
		/// before the first dot, so "abc.Comp" becomes "abc".
		/// </summary>
		private const string CompositeDeviceIdSuffix = ".Comp";

		#endregion

		#region Fields

		/// <summary>
		/// Fixed at construction and only exposed through IndexOnHost.
		/// </summary>
		private readonly ushort _indexOnHost;
		private DanteDeviceClassification danteDeviceClassification;
		private NodeNetworkStatus _nodeNetworkStatus;
		private DanteRoutingDeviceHost danteRoutingDeviceHost;
		private bool _deviceIODriversReady;
		/// <summary>
		/// Replaced by BuildDeviceId when browsed properties carry a Dante ID, and by a non-null
		/// settings Id before integration.
		/// </summary>
		private string _deviceId = Guid.NewGuid().ToString();  // Normally the Dante Device ID, but generated GUID for disconnected Dante device
		/// <summary>
		/// Set by ApplyPreIntegrationBrowsedProperties or ApplyPreIntegrationSettings; the latter
		/// may set it to null, so DefaultName falls back to the base name.
		/// </summary>
		private string _nameOverride;  // Normally the dante device name, but friendly name for disconnected Dante device
		/// <summary>
		/// None is the "not browsed" state; HasBeenBrowsed compares against it, so any other value
		/// counts as browsed.
		/// </summary>
		private BrowsedDeviceProperties _browsedDeviceProperties = BrowsedDeviceProperties.None;
		/// <summary>
		/// Keyed by sub host and locked on itself for every read and write; building a collection
		/// again for the same sub host replaces the stored entry.
		/// </summary>
		private readonly Dictionary<SubHostId, DeviceIOCollection> _deviceIOCollections = new Dictionary<SubHostId, DeviceIOCollection>();
		public ConMonDeviceHost ConMonDeviceHost { get; protected set; }
		private EventHandler _networkConnectionsChanged;
		private EventHandler _hasBeenBrowsedChanged;
		private EventHandler<NameClashEventArgs> _attemptedRenameToOfflineDevice;
		/// <summary>
		/// True only inside ApplySettings; MayRename refuses every rename while it is set.
		/// </summary>
		private bool _applyingSettings;
		private EventHandler _meteredComponentsUpdated;

		#endregion

		#region Constructor

		/// <summary>
		/// The routing host's change handler stays subscribed until Dispose disposes the host and
		/// nulls the field.
		/// </summary>
		protected DanteDeviceDriver(IHostsDevices host, ushort indexOnHost)
			: base(host)
		{
			PriroraAssert.Assert(host != null); // Should have host

			_indexOnHost = indexOnHost;

			danteRoutingDeviceHost = new DanteRoutingDeviceHost(this);
			danteRoutingDeviceHost.RoutingDeviceChanged += RoutingDeviceHost_RoutingDeviceChanged;
		}

		#endregion

		#region Static Methods

		public static string ConvertDanteDeviceIdToDriverId(DeviceId danteDeviceId)
		{
			PriroraAssert.Assert(danteDeviceId != null);

			return danteDeviceId.ToString();
		}

		#endregion

		#region Properties

		public override string DeviceId
		{
			get { return _deviceId; }
		}

		public override string DefaultName
		{
			// Example: a device browsed as "Stage Box" before integration reports that name; with
			// no override the base default is used.
			get { return _nameOverride ?? base.DefaultName; }
		}

		public override ushort IndexOnHost
		{
			get { return _indexOnHost; }
		}

		public sealed override CommunicationsProtocol CommunicationsProtocol
		{
			get { return DanteCommunicationsProtocol.Instance; }
		}

		public virtual bool HasConfigData
		{
			// Calls BuildConfigData on each read just to test for null, so the base version always
			// answers false.
			get { return BuildConfigData() != null; }
		}

		public virtual DanteDeviceConfigurationMemento BuildConfigData()
		{
			return null;
		}

		public virtual void LoadConfigData(DanteDeviceConfigurationMemento data)
		{
		}

		public abstract void BuildConMonDeviceHost();

		public DanteDeviceClassification DanteDeviceClassification
		{
			get { return danteDeviceClassification; }

			// One-shot setter: null is asserted against, and a second assignment throws even when
			// it passes the same value.
			internal set
			{
				PriroraAssert.Assert(value != null);
				if (danteDeviceClassification != null)
					throw new InvalidOperationException("Dante device classification can not be changed subsequent to initial configuration");
				danteDeviceClassification = value;
			}
		}

		protected internal virtual string CompatibleManufacturerId
		{
			get
			{
				DanteDeviceClassification localDanteDeviceClassification = DanteDeviceClassification;
				// With no classification, the ID is empty and CompatibleModelIds is empty too, so
				// IsCompatibleWithBrowsedDevice rejects every browsed device.
				return localDanteDeviceClassification != null? localDanteDeviceClassification.ManufacturerId : string.Empty;
			}
		}

		protected internal virtual IEnumerable<Id64> CompatibleModelIds
		{
			get
			{
				DanteDeviceClassification localDanteDeviceClassification = DanteDeviceClassification;
				return localDanteDeviceClassification != null ? localDanteDeviceClassification.ModelIds : Enumerable.Empty<Id64>();
			}
		}

		public NodeNetworkStatus NodeNetworkStatus
		{
			get { return _nodeNetworkStatus; }
			internal set
			{
				// An unchanged status returns early, so no repeat ConMon condition is generated.
				// The refresh must come before GenerateConMonState, because the condition is built
				// from IsOnline.
				if (_nodeNetworkStatus == value)
					return;
				_nodeNetworkStatus = value;
				RefreshIsOnline();
				if(ConMonDeviceHost != null)	// Host generates conditions based on IsOnline status
					ConMonDeviceHost.GenerateConMonState(IsOnline, IsOnlineAmbiguous);
			}
		}

		protected abstract ConMonMessagingGateway GetConMonMessagingGateway(IEnvironment environment);

		public ConMonMessagingGateway ConMonMessagingGateway
		{
			// Yields null until the driver has an environment; the gateway itself comes from the
			// subclass.
			get { return Environment != null ? GetConMonMessagingGateway(Environment) : null; }
		}

		/// <summary>
		/// Override for devices that have Dante channel ranges different to those of domestic devices. E.g. AES67 devices
		/// </summary>
		public virtual DanteChannelRanges DanteChannelRanges
		{
			get { return DanteChannelRanges.All; }
		}

		public Capabilities Capabilities
		{
			get
			{
				// A non-generic classification counts as browsed even before any browse.
				bool isBrowsedIndicator = HasBeenBrowsed || !DanteDeviceClassification.IsGeneric;
				int inputCount;
				using(IProvidesAudioChannelDrivers inputProvider = GetInputAudioChannelDrivers())
					inputCount = inputProvider.RoutingMappedChannels.Count(d => d.NetIO.SubDomains.All(subDomain => subDomain.IsConnected));
				int outputCount;
				using (IProvidesAudioChannelDrivers outputProvider = GetOutputAudioChannelDrivers())
					outputCount = outputProvider.RoutingMappedChannels.Count(d => d.NetIO.SubDomains.All(subDomain => subDomain.IsConnected));
				return new Capabilities(isBrowsedIndicator, inputCount, outputCount);
			}
		}

		public static int CountIo(IEnumerable<PRIRORA.IODevice.DeviceIO> deviceIos)
		{
			// Counts connected network components rather than device IOs: two IOs with three and
			// one connected components give 4.
			return deviceIos.SelectMany(deviceIo => deviceIo.NetComponents).Count(component => component.IsConnected);
		}

		public PerNetworkResources<DeviceConnection> NetworkConnections
		{
			get
			{
				
				// If the routing device can't be accessed, an empty per-network set is returned
				// instead.
				return DanteRoutingDeviceHost.SafeAccessRoutingDevice(rd => rd.NetworkInterfacesHandler.Connections,
				                                                      new PerNetworkResources<DeviceConnection>(Enumerable.Empty<KeyValuePair<NetworkId, DeviceConnection>>()));
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// This is for the device model and any own internal logic to handle when network interface info is changed.
		/// This event is Internal use only - external code should instead handle DanteRoutingDevice.NetworkInterfacesChanged
		/// </summary>
		public event EventHandler NetworkConnectionsChanged
		{
			add { _networkConnectionsChanged += value; }
			remove { _networkConnectionsChanged -= value; }
		}

		#endregion

		#region Methods

		internal void SignalNetworkConnectionsChanged()
		{
			_networkConnectionsChanged?.Invoke(this, EventArgs.Empty);
		}
		#endregion

		#region Other Properties

		public bool DeviceIODriversReady
		{
			get { return _deviceIODriversReady; }
			private set 
			{
				// One-way latch: false is ignored, and only the first true runs
				// HandleBuiltAndRegisteredIO.
				if(_deviceIODriversReady || !value)
					return;
				_deviceIODriversReady = true;
				HandleBuiltAndRegisteredIO();
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Returns null with existing false when there is no environment or net host. The sub host
		/// address nests the numeric SubHostId under the net host's address. A domain already
		/// registered at that address is reused, and renamed if its name has drifted; otherwise a
		/// new SubHost is built. existing reports which case applied.
		/// </summary>
		private SubHost GetOrCreateSubHost(SubHostId subHostId, out bool existing)
		{
			existing = false;

			IEnvironment localEnvironment = Environment;
			if (localEnvironment == null)
				return null;

			Host localNetHost = NetHost;
			if (localNetHost == null)
				return null;

			DomainsManager domains = localEnvironment.Services.Get<NetManager>().Domains;
			Address subDomainAddress = localNetHost.Address.CreateNested((ushort)subHostId);

			SubHost localSubHost = domains.GetDomain(subDomainAddress) as SubHost;
			string subHostName = NameFromSubHostId(subHostId);

			// Ensure that if already registered as a domain then the name is still correct
			existing = localSubHost != null;
			if (existing && localSubHost.Name.Equals(subHostName) == false)
			{
				// Domain name has somehow got out of sync so update in case this leaves confusion in the config tool
				localSubHost.Name = subHostName;
			}

			localSubHost = localSubHost ?? new SubHost(localNetHost, (ushort)subHostId, subHostName);
			return localSubHost;
		}

		protected virtual string NameFromSubHostId(SubHostId subHostId)
		{
			return subHostId.ToDescription();
		}

		public IEnumerable<DanteDeviceIO> DanteDeviceIO
		{
			// Filters every IO of this device down to the Dante ones.
			get { return this.SelectAllIO().OfType<DanteDeviceIO>(); }
		}

		#endregion

		#region Other Virtual Properties
		public virtual bool ShouldAnnounceOverheating { get { return true; } }
		#endregion

		#region Device Driver Base Overrides

		/// <summary>
		/// The base registration runs first so NetHost is available to GetOrCreateSubHost. ConMon
		/// is composed only after all IO exists. The ready latch is set last, so
		/// HandleBuiltAndRegisteredIO sees every registered collection.
		/// </summary>
		protected override void BuildAndRegisterIO(Host netHost)
		{
			base.BuildAndRegisterIO(netHost);

			// Create IO associated with device

			// - Audio
			BuildAudioIO();

			// - GPI
			BuildGpiIO();

			// - Temp sensor
			BuildTemperatureSensorIO();
			
			BuildPsuIO();

			BuildFanIO();

			// - AES
			BuildAesIO();

			// - Events
			BuildDiagnosticEventIO();

			// - Misc
			BuildAndRegisterMiscIO();

			// Disable ConMon exceptions, as can be time consuming during device browse
			if (ConMonDeviceHost != null)
				ConMonDeviceHost.ComposeConMonDevice();

			// We can deal with extra processing of device IOs etc now (registered IOs are available)
			DeviceIODriversReady = true;
		}

		protected virtual void HandleBuiltAndRegisteredIO()
		{
			RefreshRoutingDeviceChannelMapping();
		}

		protected virtual ushort GetAudioInputCount()
		{
			// Counts come from the device specification attribute; subclasses override these to
			// change the audio channel counts.
			return DeviceSpecificationAttribute.GetValue(this, deviceSpecification => deviceSpecification.AudioInputCount);
		}

		protected virtual ushort GetAudioOutputCount()
		{
			return DeviceSpecificationAttribute.GetValue(this, deviceSpecification => deviceSpecification.AudioOutputCount);
		}

		/// <summary>
		/// The builder is disposed once the collection is attached, including when attaching
		/// throws.
		/// </summary>
		private void BuildAudioIO()
		{
			// Bail out if this device type doesn't support audio IO
			bool shouldHaveAudioIo = DeviceSpecificationAttribute.GetValue(this, deviceSpecification => deviceSpecification.AnyAudioIO);
			if(!shouldHaveAudioIo)
				return;

			// Build and register the IO
			using (AudioDeviceIOBuilder deviceIOBuilder = GetAudioDeviceIOBuilder())
			{
				deviceIOBuilder.InputCount = GetAudioInputCount();
				deviceIOBuilder.OutputCount = GetAudioOutputCount();
				BuildAndAttachDeviceIOCollection(SubHostId.Audio, deviceIOBuilder);
			}
		}
		
		protected virtual AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
		{
			return new GenericAudioDeviceIOBuilder();
		}

		protected virtual DeviceIOBuilder GetGpiChannelsBuilder()
		{ 
			return null;
		}
		
		protected virtual AudioDeviceIOBuilder GetAesChannelsBuilder()
		{
			return null;
		}

		private void BuildGpiIO()
		{
			// Bail out if this device type doesn't support GPI IO
			bool shouldHaveGpiIo = DeviceSpecificationAttribute.GetValue(this, spec => spec.AnyGpiIO);
			if (!shouldHaveGpiIo)
				return;

			// The default GetGpiChannelsBuilder returns null, which
			// BuildAndAttachDeviceIOCollection asserts against, so a device type whose
			// specification declares GPI IO relies on an override.
			using (DeviceIOBuilder deviceIOBuilder = GetGpiChannelsBuilder())
				BuildAndAttachDeviceIOCollection(SubHostId.Gpi, deviceIOBuilder);
		}

		private void BuildAesIO()
		{
			// Bail out if this device type doesn't support AES IO
			bool shouldHaveAesIo = DeviceSpecificationAttribute.GetValue(this, spec => spec.AnyAesIO);
			if (!shouldHaveAesIo)
				return;

			// AES counts come straight from the specification, not from GetAudioInputCount or
			// GetAudioOutputCount; as with GPI, the default builder is null.
			using (AudioDeviceIOBuilder deviceIOBuilder = GetAesChannelsBuilder())
			{
				deviceIOBuilder.InputCount = DeviceSpecificationAttribute.GetValue(this, spec => spec.AesInputCount);
				deviceIOBuilder.OutputCount = DeviceSpecificationAttribute.GetValue(this, spec => spec.AesOutputCount);
				BuildAndAttachDeviceIOCollection(SubHostId.Aes, deviceIOBuilder);
			}
		}

		private void BuildTemperatureSensorIO()
		{
			// Bail out if this device type doesn't support temperature sensor IO
			ushort temperatureSensorCount = DeviceSpecificationAttribute.GetValue(this, spec => spec.TemperatureSensorCount);
			if (temperatureSensorCount == 0)
				return;

			// The sensor count sets how many sensor drivers the builder creates.
			using (var deviceIOBuilder = new TemperatureSensorDriver.Builder { Count = temperatureSensorCount })
				BuildAndAttachDeviceIOCollection(SubHostId.Temperature, deviceIOBuilder);

			// Register each device with background device monitor
			GetDeviceIOCollection(SubHostId.Temperature).Inputs.OfType<TemperatureSensorDriver>().ForEach(
				temperatureSensorDriver => TemperatureSensorMonitor.Instance.RegisterTemperatureSensorDriver(temperatureSensorDriver, this));
		}

		private void BuildPsuIO()
		{
			// Skip if device has no PSUs
			ushort psuCount = DeviceSpecificationAttribute.GetValue(this, spec => spec.PsuCount);
			if (psuCount == 0)
				return;

			using (var deviceIOBuilder = new PsuDriver.Builder { Count = psuCount })
				BuildAndAttachDeviceIOCollection(SubHostId.Psu, deviceIOBuilder);
		}

		private void BuildFanIO()
		{
			// Skip if device has no Fans
			ushort fanCount = DeviceSpecificationAttribute.GetValue(this, spec => spec.FanCount);
			if (fanCount == 0)
				return;

			using (var deviceIOBuilder = new FanDriver.Builder { Count = fanCount })
				BuildAndAttachDeviceIOCollection(SubHostId.Fan, deviceIOBuilder);
		}

		private void BuildDiagnosticEventIO()
		{
			// Skip if no Diagnostic Events builder available
			DeviceIOBuilder deviceIoBuilder = GetDiagnosticEventsBuilder();
			if (deviceIoBuilder == null)
				return;

			using (deviceIoBuilder)
				BuildAndAttachDeviceIOCollection(SubHostId.DiagnosticEvents, deviceIoBuilder);
		}

		protected virtual DeviceIOBuilder GetDiagnosticEventsBuilder()
		{
			return null;
		}

		protected virtual void BuildAndRegisterMiscIO()
		{ }

		public DeviceIOCollection GetDeviceIOCollection(SubHostId subHostId)
		{
			// Returns the default value when no collection was built for the sub host, for example
			// when the specification has no fans.
			lock (_deviceIOCollections)
				return _deviceIOCollections.TryGetValueOrDefault(subHostId);
		}

		/// <summary>
		/// Runs under the collection lock. It throws ApplicationException when no sub host can be
		/// got (no environment or net host) or when attaching fails. The collection is stored only
		/// after a successful attach.
		/// </summary>
		protected DeviceIOCollection BuildAndAttachDeviceIOCollection(SubHostId subHostId, DeviceIOBuilder deviceIOBuilder)
		{
			PriroraAssert.Assert(deviceIOBuilder != null);

			lock (_deviceIOCollections)
			{
				bool existingSubHost;
				SubHost subHost = GetOrCreateSubHost(subHostId, out existingSubHost);
				if (subHost == null)
					throw new ApplicationException(string.Format("Failed to retrieve sub host for {0} ({1})", subHostId, GetType()));

				var deviceIOCollection = new DeviceIOCollection(subHost, deviceIOBuilder);
				// The negated flag tells AttachIO whether the sub host was newly created here.
				if (!AttachIO(deviceIOCollection, !existingSubHost))
					throw new ApplicationException(string.Format("Failed to attach {0} to {1}", subHostId, GetType()));

				_deviceIOCollections[subHostId] = deviceIOCollection;

				return deviceIOCollection;
			}
		}
		#endregion

		#region Device Browsing
		public bool HasBeenBrowsed
		{
			get { return BrowsedDeviceProperties != BrowsedDeviceProperties.None; }
		}

		public event EventHandler HasBeenBrowsedChanged
		{
			add { _hasBeenBrowsedChanged += value; }
			remove { _hasBeenBrowsedChanged -= value; }
		}

		private void OnHasBeenBrowsedChanged()
		{
			_hasBeenBrowsedChanged?.Invoke(this, EventArgs.Empty);
		}

		public BrowsedDeviceProperties BrowsedDeviceProperties
		{
			get { return _browsedDeviceProperties; }
		}

		protected internal DeviceId DanteDeviceId
		{
			get { return BrowsedDeviceProperties.DeviceId; }
		}

		protected virtual string BuildDeviceId(DeviceId danteDeviceId)
		{
			PriroraAssert.Assert(danteDeviceId != null); // Should have Id to build with

			return ConvertDanteDeviceIdToDriverId(danteDeviceId);
		}

		public string BrowsedName
		{
			get { return BrowsedDeviceProperties.Name; }
		}

		protected internal virtual bool IsCompatibleWithBrowsedDevice(BrowsedDeviceProperties browsedDeviceProperties)
		{
			// Compatible means the browsed model ID is present, the manufacturer matches exactly,
			// and the model is in the classification's list.
			Id64 modelId = browsedDeviceProperties.ModelId;
			return modelId != null
			       && CompatibleManufacturerId.Equals(browsedDeviceProperties.ManufacturerId)
			       && CompatibleModelIds.Contains(modelId);
		}

		/// <summary>
		/// This is intended to be called once or twice, depending on whether we always do a discovery browse to see if devices are still
		/// there, or whether we know if they're still there by just seeing any activity from them on the network (e.g. they invoke any
		/// request message on a port we manage).
		/// </summary>
		internal void ApplyLateBrowsedProperties(BrowsedDeviceProperties browsedDeviceProperties)
		{
			// Checks run in order: the device must not be browsed yet, must be integrated, and
			// must match the browsed properties. The properties are stored before the event fires,
			// so handlers already see HasBeenBrowsed as true.
			PriroraAssert.Assert(browsedDeviceProperties != null);
			PriroraAssert.Assert(browsedDeviceProperties != BrowsedDeviceProperties.None);

			Trace.TraceEvent(TraceEventType.Information, 0, "ApplyLateBrowsedProperties({0}) for {1}", browsedDeviceProperties, this);

			if(HasBeenBrowsed)
				throw new InvalidOperationException("Driver has already applied browsing properties");

			if (!IsIntegrated)
				throw new InvalidOperationException("Driver is not integrated, so late browsing properties can not be applied.");

			if (!IsCompatibleWithBrowsedDevice(browsedDeviceProperties))
				throw new ArgumentException("Browsed properties are incompatible with the current driver", nameof(browsedDeviceProperties));
			
			_browsedDeviceProperties = browsedDeviceProperties;

			OnHasBeenBrowsedChanged();

			DeviceId danteDeviceId = browsedDeviceProperties.DeviceId;
			// A browsed record without a Dante ID keeps the current driver ID.
			if(danteDeviceId != null)
				AssignDanteDeviceId(danteDeviceId);
		}

		internal void UpdateBrowsedProperties(BrowsedDeviceProperties browsedDeviceProperties)
		{
			PriroraAssert.Assert(browsedDeviceProperties != null);
			PriroraAssert.Assert(browsedDeviceProperties != BrowsedDeviceProperties.None);

			Trace.TraceEvent(TraceEventType.Information, 0, "UpdateBrowsedProperties({0}) for {1}", browsedDeviceProperties, this);

			if (HasBeenBrowsed == false)
				throw new InvalidOperationException("Driver has not already applied browsing properties, so cannot update");

			if (!IsCompatibleWithBrowsedDevice(browsedDeviceProperties))
				throw new ArgumentException("Browsed properties are incompatible with the current driver", nameof(browsedDeviceProperties));

			// Re-assign new Dante Device ID
			DeviceId danteDeviceId = browsedDeviceProperties.DeviceId;
			// DanteDeviceId still reads the old properties here, so the comparison must come
			// before they are replaced.
			if (danteDeviceId != null && !danteDeviceId.Equals(DanteDeviceId))
				AssignDanteDeviceId(danteDeviceId);

			// And update properties
			_browsedDeviceProperties = browsedDeviceProperties;
		}

		/// <summary>
		/// Assigns a new Dante Device ID - update this device driver as necassary
		/// </summary>
		private void AssignDanteDeviceId(DeviceId danteDeviceId)
		{
			PriroraAssert.Assert(danteDeviceId != null);

			// Update ID - this  will also reset the DefaultName for the device
			string deviceId = BuildDeviceId(danteDeviceId);
			if (deviceId == _deviceId)
				InfoTrace.TraceEvent(TraceEventType.Verbose, 0, "Assigning {0} matching browsed Dante device ID {1}.", this, danteDeviceId);
			else
			{
				InfoTrace.TraceEvent(TraceEventType.Verbose, 0, "Reassigning {0} from ID {1} to browsed Dante device ID {2}.", this, _deviceId, danteDeviceId);
				_deviceId = deviceId;
			}

			// ConMon receives the Dante ID even when the driver ID was unchanged, and the base is
			// told about the integrated ID afterwards.
			ConMonDeviceHost?.ApplyDeviceId(GetConMonMessagingGateway(Environment), danteDeviceId);

			base.UpdateIntegratedDeviceId();
		}
		#endregion

		#region IHasDanteDeviceRouter Members

		public DanteRoutingDeviceHost DanteRoutingDeviceHost
		{
			get { return danteRoutingDeviceHost; }
		}

		protected bool RefreshRoutingDeviceChannelMapping()
		{
			// The lambda always reports true; false comes only from the fallback when the routing
			// device can't be accessed.
			Func<RoutingDevice, bool> refreshRoutingDeviceChannelMapping = rd =>
			                                                               {
				                                                               InfoTrace.TraceEvent(TraceEventType.Verbose, 0, "{0} RefreshRoutingDeviceChannelMapping", this);
				                                                               DanteRoutingDeviceHost.ApplyRoutingChannelAssignments(rd);

				                                                               return true;
			};

			// Disposal nulls the host before the base's Host = null raises the online change that calls this.
			return DanteRoutingDeviceHost?.SafeAccessRoutingDevice(refreshRoutingDeviceChannelMapping, false) ?? false;
		}

		public virtual IProvidesAudioChannelDrivers GetInputAudioChannelDrivers()
		{
			// Each provider is disposable; callers such as Capabilities wrap it in using.
			return new DefaultAudioChannelDriversProvider(this, deviceIoCollection => deviceIoCollection.Inputs.OfType<DanteDeviceIO>());
		}

		public virtual IProvidesAudioChannelDrivers GetOutputAudioChannelDrivers()
		{
			return new DefaultAudioChannelDriversProvider(this, deviceIoCollection => deviceIoCollection.Outputs.OfType<DanteDeviceIO>());
		}

		#endregion

		#region DanteRoutingDevice Event Handlers

		/// <summary>
		/// Order: the settings event is raised first, then the remote sample rate (if known) is
		/// copied to AudioSampleRate, then network connection listeners are signalled.
		/// </summary>
		protected virtual void HandleRoutingDeviceChanged()
		{
			// Generate an event to notify that the settings have changed as the device now knows its sample rate
			OnSettingsChanged(new SettingsEventArgs { Settings = Settings });

			SampleRate? remoteSampleRate = DanteRoutingDeviceHost.RemoteSampleRate;
			if (remoteSampleRate != null)
				AudioSampleRate = remoteSampleRate.Value;

			SignalNetworkConnectionsChanged();
		}

		internal void ApplyRemoteSampleRate(SampleRate? sampleRate)
		{
			// A null rate leaves AudioSampleRate unchanged.
			if (sampleRate != null)
				AudioSampleRate = sampleRate.Value;
		}

		/// <summary>
		/// This is live when the driver is added to an IO Environment, and hooked into its DanteRoutingDeviceHost.
		/// </summary>
		private void RoutingDeviceHost_RoutingDeviceChanged(object sender, EventArgs e)
		{
			HandleRoutingDeviceChanged();
		}

		#endregion

		#region Name Overrides

		/// <summary>
		/// Applies the name override, if there is one, once the device is on the network.
		/// </summary>
		private void ApplyNameOverride()
		{
			// Does nothing until the device has a net host; a null override leaves the current
			// name in place.
			if (NetHost == null)
				return;

			// Standalone applications that don't connect to a config DB will need to apply
			// an override name.
			if (_nameOverride != null)
				Name = _nameOverride;
		}

		/// <summary>
		/// No clash allows the rename. A clash with any online device refuses it and calls
		/// OnNameChanged, which pushes the current name back to the remote device. A clash only
		/// with offline devices allows the rename but raises AttemptedRenameToOfflineDevice for the
		/// first one of the same driver type.
		/// </summary>
		protected override bool MayRename(string newName)
		{
			// No renaming while settings are being applied.
			if (_applyingSettings)
				return false;

			DanteDeviceDriver[] namedDevices = GetDevicesWithName(newName).ToArray();
			if (namedDevices.Length == 0)
				return true;

			if (namedDevices.Any(dev => dev.IsOnline))
			{
				OnNameChanged();
				InfoTrace.TraceEvent(TraceEventType.Warning, 0, "Cannot rename Dante device \"{0}\" to \"{1}\" as the name is already taken by an online device.", Name, newName);
				return false;
			}

			// Any online match returned above, so every device left here is offline.
			DanteDeviceDriver[] offlineNamedDevices = namedDevices.Where(dev => dev.IsOnline == false).ToArray();
			if (offlineNamedDevices.Length > 0)
			{
				DanteDeviceDriver offlineDeviceWithSameType = offlineNamedDevices.FirstOrDefault(IsSameDeviceType);
				if (offlineDeviceWithSameType != null)
					OnAttemptedRenameToOfflineDevice(new NameClashEventArgs(offlineDeviceWithSameType));
			}

			return true;
		}

		// Also stamp the new name into the dante module of the host device.
		protected override void OnNameChanged()
		{
			base.OnNameChanged();

			// Runs after every name change, including the refusal path in MayRename.
			DanteRoutingDeviceHost.TryApplyNameToRemoteDevice(Name);
		}

		/// <summary>
		/// Called when the device driver's Name value is changed elsewhere - reflect this change in the
		/// Dante device name override
		/// </summary>
		internal void ApplyDanteDeviceNameChange(string oldName, string newName)
		{
			// Assigns only when the name differs, so a matching Dante name starts no rename.
			if (string.Equals(Name, newName) == false)
				Name = newName;
		}

		#endregion

		#region Overrides

		private IEnumerable<DanteDeviceDriver> GetDevicesWithName(string name)
		{
			PriroraAssert.Assert(name != null);

			var host = Host;
			if (host == null)
				return Enumerable.Empty<DanteDeviceDriver>();

			string baseDeviceId = GetBaseDeviceId();
			// Each hosted device is cast to DanteDeviceDriver. Devices whose ID starts with this
			// device's base ID are skipped, so neither this device nor its composite siblings
			// count as clashes.
			return host.HostedDevices.Cast<DanteDeviceDriver>()
				.Where(dev => !dev.DeviceId.StartsWith(baseDeviceId))
				.Where(dev => dev.Name == name);
		}

		private string GetBaseDeviceId()
		{
			// Example: "abc" is returned as is, while "abc.Comp" gives "abc".
			if (!DeviceId.EndsWith(CompositeDeviceIdSuffix))
				return DeviceId;

			return DeviceId.Split(new[] { '.' })[0];
		}

		private bool IsSameDeviceType(DanteDeviceDriver other)
		{
			return other.GetType() == GetType();
		}

		/// <summary>This event is live when this device driver has been loaded into an IO Environment.</summary>
		public event EventHandler<NameClashEventArgs> AttemptedRenameToOfflineDevice
		{
			add { _attemptedRenameToOfflineDevice += value; }
			remove { _attemptedRenameToOfflineDevice -= value; }
		}

		public void OnAttemptedRenameToOfflineDevice(NameClashEventArgs e)
		{
			_attemptedRenameToOfflineDevice?.Invoke(this, e);
		}

		#endregion

		#region Construction Time ConMon Parameters

		public virtual IBuildsIxsaRioParameters GetIxsaRioParametersBuilder()
		{
			return null;
		}

		#endregion

		public virtual IEnumerable<TDeviceParameter> GetDeviceParametersOfType<TDeviceParameter>() where TDeviceParameter: DeviceParameter
		{
			return new List<TDeviceParameter>();
		}

		#region Pre Integration Device Properties
		/// <summary>
		/// Unlike the late path, this does no compatibility check. It sets the driver ID straight
		/// from the Dante ID, and it always replaces the name override, even with a null browsed
		/// name.
		/// </summary>
		internal void ApplyPreIntegrationBrowsedProperties(BrowsedDeviceProperties browsedDeviceProperties)
		{
			PriroraAssert.Assert(browsedDeviceProperties != null);
			PriroraAssert.Assert(browsedDeviceProperties != BrowsedDeviceProperties.None);

			if (IsIntegrated)
				throw new InvalidOperationException("Device has already been integrated into an environment");

			_browsedDeviceProperties = browsedDeviceProperties;

			OnHasBeenBrowsedChanged();

			DeviceId danteDeviceId = browsedDeviceProperties.DeviceId;
			if (danteDeviceId != null)
				_deviceId = BuildDeviceId(danteDeviceId);

			_nameOverride = browsedDeviceProperties.Name;
		}

		protected internal virtual void ApplyPreIntegrationSettings(DeviceSettings deviceSettings)
		{
			PriroraAssert.Assert(deviceSettings != null);

			if (IsIntegrated)
				throw new InvalidOperationException("Device has already been integrated into an environment");

			// Apply specific settings - N.B. overrides resolution will do anything if already set by BrowsedDeviceProperties
			string idOverride = deviceSettings.Id;
			// When both pre-integration calls run, whichever comes later decides the ID; the name
			// override is always replaced, even by null.
			if (idOverride != null)
				_deviceId = idOverride;

			_nameOverride = deviceSettings.Name;
		}
		#endregion
		
		#region IsOnline Stuff

		/// <summary>
		/// Order: the ConMon device is built and given its state, the name override is applied, and
		/// permissions must register before the base handles the environment. A permission failure
		/// throws before the base runs. A null environment skips all of this.
		/// </summary>
		protected override void HandleEnvironmentChanged()
		{
			var localEnvironment = Environment;
			if (localEnvironment == null)
				return;

			BuildConMonDevice(localEnvironment); // Dante side
			ApplyNameOverride();

			// Bail out if permissions couldn't be applied - no good proceeding without permissions in place
			if (new DevicePermissionsConfiguration(this).RegisterPermissions(localEnvironment) == false)
				throw new ApplicationException(string.Format("Failed to register permissions for \"{0}\"", this));

			base.HandleEnvironmentChanged();
		}

		private void BuildConMonDevice(IEnvironment environment)
		{
			PriroraAssert.Assert(environment != null);

			ConMonDeviceHost?.BuildConMonDevice(GetConMonMessagingGateway(environment), environment.Services.Get<Client>());
			ConMonDeviceHost?.GenerateConMonState(IsOnline, IsOnlineAmbiguous);
		}

		protected override void RefreshIsOnline()
		{
			// Example: with Unknown status after initialisation, IsOnline keeps its previous
			// value; with Online status it becomes HostIsOnline; with any other status it becomes
			// false.
			IsOnlineAmbiguous = _nodeNetworkStatus == NodeNetworkStatus.Unknown;

			if (HasIsOnlineInitialised && IsOnlineAmbiguous)
				return;

			IsOnline = HostIsOnline && _nodeNetworkStatus == NodeNetworkStatus.Online;
		}

		#endregion

		#region IHasDeviceSettings Members

		public override DeviceSettings Settings
		{
			// Builds fresh settings on every read, so each read takes new snapshots and recomputes
			// Capabilities.
			get { return FillDeviceSettings(new DanteDeviceSettings()); }
		}

		public override DeviceSettings FillDeviceSettings(DeviceSettings deviceSettings)
		{
			if (deviceSettings is DanteDeviceSettings dnteSettings)
			{
				dnteSettings.DeviceSnapshot = TakeSnapshotOfDeviceParameters();

				var channelsSnapshot = new DanteDeviceChannelsSnapshot();
				lock(_deviceIOCollections)
					channelsSnapshot.AddSnapshotsOfChannels(_deviceIOCollections);

				// An empty channels snapshot is left unset, so ApplySettings then skips applying
				// channels.
				if (channelsSnapshot.HasData)
					dnteSettings.ChannelsSnapshot = channelsSnapshot;

				dnteSettings.Capabilities = Capabilities;
			}

			return base.FillDeviceSettings(deviceSettings);
		}

		public virtual Snapshot TakeSnapshotOfDeviceParameters()
		{
			return null;
		}

		/// <summary>
		/// The outer finally clears _applyingSettings on every exit, including non-Dante settings
		/// and exceptions. Non-Dante settings return the base result, while Dante settings return
		/// true even when the base reported false.
		/// </summary>
		public override bool ApplySettings(int settingsIndex, object settings)
		{
			_applyingSettings = true;
			try
			{
				bool result = base.ApplySettings(settingsIndex, settings);

				if (!(settings is DanteDeviceSettings dnteSettings))
					return result;

				// Buffering is stopped in the finally only if starting it reported true, so a
				// failed start never gets an unmatched stop.
				bool shouldMonitorAfterwards = ConMonDeviceHost?.CheckTreeNode(StartConMonBuffering) == true;
				try
				{
					Snapshot deviceSnapshot = dnteSettings.DeviceSnapshot;
					if (deviceSnapshot != null)
						ApplySnapshotToDeviceParameters(deviceSnapshot);

					DanteDeviceChannelsSnapshot channelsSnapshot = dnteSettings.ChannelsSnapshot;
					if (channelsSnapshot != null)
						ApplySnapshotToChannels(channelsSnapshot);
				}
				finally
				{
					if (shouldMonitorAfterwards)
						ConMonDeviceHost?.CheckTreeNode(StopConMonBuffering);
				}
			}
			finally { _applyingSettings = false; }
			return true;
		}

		private bool StartConMonBuffering(ConMonDevice conMonDevice)
		{
			return conMonDevice.StartBuffering(this);
		}

		private bool StopConMonBuffering(ConMonDevice conMonDevice)
		{
			return conMonDevice.StopBuffering(this);
		}

		protected virtual void ApplySnapshotToDeviceParameters(Snapshot snapshot)
		{
			PriroraAssert.Assert(snapshot != null);
		}

		protected virtual void ApplySnapshotToChannels(DanteDeviceChannelsSnapshot channelsSnapshot)
		{
			PriroraAssert.Assert(channelsSnapshot != null);

			// Resolves each snapshot's sub host through GetDeviceIOCollection, which takes the
			// collection lock.
			IoDeviceSnapshottingExtensions.ApplySnapshotToChannels<SubHostId>(GetDeviceIOCollection, channelsSnapshot);
		}

		#endregion

		#region Clear All Attention Device Parameter

		public virtual DeviceParameter GetClearAllAttentionDeviceParameter()
		{
			return null;
		}

		#endregion

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Order: collections are cleared, the routing host is disposed and nulled, which
				// makes RefreshRoutingDeviceChannelMapping return false, then event handlers are
				// dropped and ConMon is disposed. The base is disposed in finally even if a step
				// throws.
				if (disposing)
				{
					_deviceIOCollections.Clear();

					DanteRoutingDeviceHost danteRoutingDeviceRouter = DanteRoutingDeviceHost;
					if (danteRoutingDeviceRouter != null)
					{
						danteRoutingDeviceRouter.Dispose();
						danteRoutingDeviceHost = null;
					}

					_hasBeenBrowsedChanged = null;
					_networkConnectionsChanged = null;

					if (ConMonDeviceHost != null)
					{
						ConMonDeviceHost.Dispose();
						ConMonDeviceHost = null;
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		#region IProvidesMeteredComponents Members

		public virtual IEnumerable<IMeterable> MeteredComponents
		{
			// Only Dante device IO that also implements IMeterable is metered; subclasses may
			// widen this.
			get { return DanteDeviceIO.OfType<IMeterable>(); }
		}

		public event EventHandler MeteredComponentsUpdated
		{
			add { _meteredComponentsUpdated += value; }
			remove { _meteredComponentsUpdated -= value; }
		}

		protected void OnMeteredComponentsUpdated()
		{
			// Subclasses raise this after changing what MeteredComponents yields.
			_meteredComponentsUpdated?.Invoke(this, EventArgs.Empty);
		}

		#endregion
	}
}
