/*
 * Builds the IODevice diagnostics command tree. MenuItemSettings is a shared command level that,
 * once composition supplies its IDeviceCommand imports, adds each command's Cmd, and it can itself
 * be added to a parent level. DatabaseStream follows hosted device integration and removal and
 * adds or removes a per-device sublevel under that same level. Each sublevel is named D plus the
 * driver's index on its host, and the sublevels are kept in a dictionary guarded by a lock.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Diagnostics;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace TempestDante.IODevice
{
	/// <summary>
	/// Provides the "IODevice" command level.
	/// </summary>
	[SuppressMessage ("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
	[PartCreationPolicy (CreationPolicy.Shared), Export (typeof (ICommand)), Export]
	internal sealed class MenuItemSettings : InitComponentImporter<IDeviceCommand>, ICommand
	{
		private readonly CmdLevel level = new CmdLevel ("IODevice", "Dante I/O Device diagnostics.");

		public MenuItemSettings () : base () { }

		public CmdLevel DisposeAddin
		{
			get { return level; }
		}

		protected override void HandleImportsSatisfied ()
		{
			// Base handling runs first. Then each imported command builds its Cmd, in the order
			// Components yields them.
			base.HandleImportsSatisfied ();
			foreach (IDeviceCommand command in Components)
				level.AddCmd (command.BuildCmd ());
		}

		void ICommand.AddToLevel (CmdLevel parent)
		{
			parent.AddCmd (level);
		}
	}

	/// <summary>
	/// Adds and removes per-device-driver commands.
	/// </summary>
	[SuppressMessage ("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
	[PartCreationPolicy (CreationPolicy.Shared), Export (typeof (IServerBootstrapComponent))]
	internal sealed class DatabaseStream : ServerBootstrapComponent
	{
		/// <summary>
		/// Maps each driver's IndexOnHost to its sublevel; the ushort index widens to the int key.
		/// The dictionary also serves as the lock object.
		/// </summary>
		private readonly Dictionary<int, CmdLevel> levelsByIndex = new Dictionary<int, CmdLevel> ();
		private readonly MenuItemSettings rootCommand;

		[ImportingConstructor]
		[SuppressMessage ("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		private DatabaseStream (MenuItemSettings rootCommand)
		{
			this.rootCommand = rootCommand;
			// Only devices integrated or removed after these subscriptions produce sublevel
			// changes; drivers already hosted at this point aren't walked here.
			DevicesHost host = DevicesHost.Instance;
			var devices = host.HostedDevices;
			devices.HostedDeviceIntegrated += OnHostedDeviceIntegrated;
			devices.RemovedDevice += OnRemovedDevice;
		}

		/// <summary>
		/// Index 7 gives the level name "D7", formatted with the invariant culture.
		/// </summary>
		private static string BuildLevelName (int index) { return "D" + index.ToString (CultureInfo.InvariantCulture); }
		private static string BuildLevelDescription (int index) { return string.Format ("Diagnostics for the device at index {0}.", index); }
		private static CmdLevel BuildLevel (int index) { return new CmdLevel (BuildLevelName (index), BuildLevelDescription (index)); }

		private static void AddDeviceCommands (CmdLevel cmdLevel, DanteDeviceDriver deviceDriver)
		{
			PriroraAssert.Assert (cmdLevel != null, "cmdLevel != null");
			PriroraAssert.Assert (deviceDriver != null, "deviceDriver != null");
			// These command objects aren't stored here; each receives the host, the index and the
			// level in its constructor. The driver then adds its own commands.
			new IndexedDeviceNameCommand (deviceDriver.Host, deviceDriver.IndexOnHost, cmdLevel);
			new IndexedDeviceIoSubmitNameCommand (deviceDriver.Host, deviceDriver.IndexOnHost, cmdLevel);
			deviceDriver.AddCommands (cmdLevel);
		}

		private void OnHostedDeviceIntegrated (object sender, DeviceEventArgs e)
		{
			// A driver that isn't a DanteDeviceDriver arrives here as null and is skipped, since
			// the methods below assert against that.
			DanteDeviceDriver driver = e.DeviceDriver as DanteDeviceDriver;
			if (driver != null)
				ChangeResource (driver);
		}

		private void OnRemovedDevice (object sender, DeviceEventArgs e)
		{
			DanteDeviceDriver driver = e.DeviceDriver as DanteDeviceDriver;
			if (driver != null)
				ClearStream (driver);
		}

		public bool ChangeResource (DanteDeviceDriver deviceDriver)
		{
			PriroraAssert.Assert (deviceDriver != null);
			ushort index = deviceDriver.IndexOnHost;
			lock (levelsByIndex)
			{
				// A driver arriving at an index that already has a sublevel gets no commands and
				// the call returns false, leaving the first level in place.
				if (levelsByIndex.ContainsKey (index))
					return false;
				CmdLevel cmdLevel = BuildLevel (index);
				AddDeviceCommands (cmdLevel, deviceDriver);
				levelsByIndex [index] = cmdLevel;
				// The sublevel is filled with commands before it is attached under the IODevice
				// level.
				rootCommand.DisposeAddin.AddCmd (cmdLevel);
			}
			return true;
		}

		public bool ClearStream (DanteDeviceDriver deviceDriver)
		{
			PriroraAssert.Assert (deviceDriver != null);
			ushort index = deviceDriver.IndexOnHost;
			lock (levelsByIndex)
			{
				CmdLevel cmdLevel;
				// An index with no sublevel returns false. Otherwise the level is detached from
				// the root and forgotten, so a later ChangeResource can reuse the index.
				if (!levelsByIndex.TryGetValue (index, out cmdLevel))
					return false;
				rootCommand.DisposeAddin.RemoveCmd (cmdLevel);
				levelsByIndex.Remove (index);
			}
			return true;
		}
	}
}
