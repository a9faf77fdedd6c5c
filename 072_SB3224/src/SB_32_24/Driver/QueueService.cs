namespace SB_32_24.Driver
{
	using System;
	using System.Linq;
	using System.Collections.Generic;

	using PRIRORA.IODevice;
	using PRIRORA.TempestDante.IODevice;
	using PRIRORA.TempestDante.IODevice.Construction;
	using PRIRORA.TempestDante.IODevice.Ownership;
	using PRIRORA.TempestDante.IODevice.Ownership.Control;

	using PRIRORA.SB_32_24.Driver;
	using PRIRORA.UtilsLib;

	/// <summary>
	/// Base driver that owns local ownership enforcement and adds the network-module and switch
	/// channels to the IO that Dante builds.
	/// </summary>
	internal abstract class QueueService<TDanteDeviceParameterId> : DanteDeviceDriver<TDanteDeviceParameterId>, IOwnable
		where TDanteDeviceParameterId : struct
	{
		#region Fields

		private readonly LocalOwnershipEnforcer<TDanteDeviceParameterId> localOwnershipEnforcer;

		#endregion

		#region Construction

		protected QueueService(IHostsDevices host, ushort indexOnHost)
			:
			base(host, indexOnHost)
		{
			// The enforcer must exist before FinishInit, because the IOwnable context reads it.
			localOwnershipEnforcer = this.BuildLocalOwnershipEnforcer<TDanteDeviceParameterId>();

			FinishInit();
		}

		#endregion

		/// <summary>
		/// Overheating announcements are always off for these units.
		/// </summary>
		public override bool ShouldAnnounceOverheating { get { return false; } }

		#region IOwnable interface members

		IOwnershipContext IOwnable.OwnershipContext { get { return localOwnershipEnforcer.OwnershipContext; } }

		#endregion

		/// <summary>
		/// Gets the <see cref="AudioDeviceIOBuilder"/> intended to create the AES channels.
		/// </summary>
		/// <returns>
		/// The builder.
		/// </returns>
		/// <remarks>
		/// A concrete implementation of <see cref="AudioDeviceIOBuilder"/>.
		/// </remarks>
		protected override AudioDeviceIOBuilder GetAesChannelsBuilder()
		{
			return new PaneContext();
		}

		/// <summary>
		/// Gets the <see cref="DeviceIOBuilder"/> intended to create all <see cref="DiagnosticEvent"/>s.
		/// </summary>
		/// <remarks>
		/// A concrete implementation of <see cref="DeviceIOBuilder"/>.
		/// </remarks>
		protected override DeviceIOBuilder GetDiagnosticEventsBuilder()
		{
			return new ContextLoader();
		}

		/// <summary>
		/// Build the internal Switch channels and give each of them local ownership enforcement.
		/// </summary>
		private void BuildChannelSwitchIO()
		{
			// a device with no Switch channels would break stuff
			var switchCount = SB_32_24_SpecificationAttribute.GetValue<ushort>(this, specification => specification.ChannelSwitchCount);

			// A count of zero skips the build, so no empty switch collection is ever attached.
			if (switchCount != 0)
			{
				using (var builder = new SelectionTree { Count = switchCount })
				{
					var deviceIO = BuildAndAttachDeviceIOCollection(SubHostId.ChannelSwitches, builder);
					// The abstract call goes to the derived class during the build. Every channel
					// shares this one ownership parameter.
					var ownershipContext = ClosePciture();
					// Cast throws if any input in the switch collection is not a
					// ChannelSwitchInput.
					deviceIO.Inputs.Cast<ChannelSwitchInput>().ForEach(c => c.BuildLocalOwnershipEnforcer(ownershipContext));
				}
			}
		}

		private void BuildDanteModuleIO()
		{
			// a device with no Dante channels would break stuff
			var moduleCount = SB_32_24_SpecificationAttribute.GetValue<ushort>(this, specification => specification.DanteModuleCount);

			if (moduleCount != 0)
			{
				using (var builder = new AddinStack { Count = moduleCount })
				{
					var deviceIO = BuildAndAttachDeviceIOCollection(SubHostId.DanteModules, builder);
					var ownershipContext = ClosePciture();
					// OfType skips other types rather than throwing. A module that is both types
					// would get two enforcers.
					deviceIO.Inputs.OfType<DanteModule>().ForEach(m => m.BuildLocalOwnershipEnforcer(ownershipContext));
					deviceIO.Inputs.OfType<DanteModuleWithSrc>().ForEach(m => m.BuildLocalOwnershipEnforcer(ownershipContext));
				}
			}
		}

		protected override void BuildAndRegisterMiscIO()
		{
			// Network modules are built before switch channels. Both read the same ownership
			// parameter.
			BuildDanteModuleIO();
			BuildChannelSwitchIO();
		}

		protected override string NameFromSubHostId(SubHostId subHostId)
		{
			// Only the analogue group is renamed. Every other sub-host keeps the base name.
			if (subHostId == SubHostId.Analogue)
			{
				return "Analogue";
			}

			return base.NameFromSubHostId(subHostId);
		}

		public override IProvidesAudioChannelDrivers GetInputAudioChannelDrivers()
		{
			return new InputAudioChannelDriversProvider(this);
		}

		public override IProvidesAudioChannelDrivers GetOutputAudioChannelDrivers()
		{
			return new OutputAudioChannelDriversProvider(this);
		}

		public override IEnumerable<IMeterable> MeteredComponents
		{
			get
			{
				// A new provider is made on each read, and inputs come before outputs in the
				// result. Each mapped channel must implement IMeterable, or the Cast throws while
				// the result is being enumerated.
				return GetInputAudioChannelDrivers().RoutingMappedChannels
					.Concat<DanteDeviceIO>(GetOutputAudioChannelDrivers().RoutingMappedChannels)
					.Cast<IMeterable>();
			}
		}

		protected abstract LocalOwnershipStateDeviceParameter ClosePciture();

		#region IDisposable

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Only cleanup managed resources here, since this might be running in the finalizer thread
				if (disposing)
				{
					// The enforcer is disposed only on an explicit Dispose. The finally block
					// makes sure the base still runs if this step throws.
					this.localOwnershipEnforcer.Dispose();
				}
			}
			finally
			{
				// Make sure to call the base class' Dispose method
				base.Dispose(disposing);
			}
		}

		#endregion
	}
}
