using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace TempestDante.IODevice
{
    /// <summary>
    /// This class provides a Device Command export for the current types of devices.
    /// </summary>
    [Export(typeof(IDeviceCommand))]
    internal sealed class SupportedClassificationsDeviceCommand : IDeviceCommand
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="SupportedClassificationsDeviceCommand"/> class.
        /// </summary>
        public SupportedClassificationsDeviceCommand()
        {
        }

        /// <summary>
        /// When overloaded in a derived class, builds the command associated with the device implementation in question.
        /// </summary>
        /// <returns>An PRIRORA command.</returns>
        public PRIRORA.CmdInterp.CmdBase BuildCmd()
        {
            return new PRIRORA.CmdInterp.Cmd("SUPportedCLaSsifications",
                 "Print information about supported dante device classifications.",
                 HandleCommand);
        }

        /// <summary>
        /// Handles the incoming command.
        /// </summary>
        private void HandleCommand(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            // Each supported classification is printed with the namespace of its driver type, not
            // the full type name.
            foreach (System.Collections.Generic.KeyValuePair<
                Classification,
                System.Type> enumerator in GlobalDanteDeviceDriversFactory.Instance.SupportedClassifications)
            {
                System.Console.WriteLine("\"{0}\" = {1}", enumerator.Key.Name, enumerator.Value.Namespace);
            }
        }
    }

    /// <summary>
    /// This class hosts the external menu options for dante devices.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(ICommand))]
    [Export]
    internal sealed class DanteDevicesTopCmdLevelComponent : InitComponentImporter<IDeviceCommand>, ICommand
    {
        /// <summary>
        /// The current menu tree.
        /// </summary>
        private readonly CmdLevel cmdLevel = new CmdLevel("IODevice", "Dante I/O Device diagnostics.");

        /// <summary>
        /// Initializes a new instance of the <see cref="DanteDevicesTopCmdLevelComponent"/> class.
        /// </summary>
        public DanteDevicesTopCmdLevelComponent()
        {
        }

        /// <summary>
        /// Gets the menu options associated with the current menu topic.
        /// </summary>
        public CmdLevel RootLevel
        {
            get
            {
                return cmdLevel;
            }
        }

        /// <summary>
        /// Handles completed imports to generate a menu options.
        /// </summary>
        protected override void HandleImportsSatisfied()
        {
            // Base handling runs first so that Components is populated before the commands are
            // built from it.
            base.HandleImportsSatisfied();

            foreach (IDeviceCommand component in Components)
            {
                // Imported commands are added in the order the container supplies them, so the
                // menu order is not fixed by this code.
                cmdLevel.AddCmd(component.BuildCmd());
            }
        }

        /// <summary>
        /// Appends the current command level to a provided <see cref="CmdLevel"/>.
        /// </summary>
        /// <param name="level">The level that the structure will be appended to.</param>
        void ICommand.AddToLevel(CmdLevel level)
        {
            level.AddCmd(this.cmdLevel);
        }
    }

    /// <summary>
    /// Updates server behavior to reflect our driver.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]

    internal sealed class DanteComponent : ServerBootstrapComponent
    {
        /// <summary>
        /// Hosts the diagnostics UI items.
        /// </summary>
        private readonly DanteDevicesTopCmdLevelComponent topLevelComponent;

        /// <summary>
        /// Dictionary of collections of cmdlevels, my index, by device index.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, CmdLevel> deviceCmdLevels = new System.Collections.Generic.Dictionary<int, CmdLevel>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DanteComponent"/> class.
        /// </summary>
        /// <param name="topLevelComponent">Root menu level for network commands.</param>
        [ImportingConstructor]
        private DanteComponent(DanteDevicesTopCmdLevelComponent topLevelComponent)
        {
            // Subscribing in the constructor means only devices integrated after this part is
            // composed get a diagnostics level, because devices already in the collection raise no
            // event.
            this.topLevelComponent = topLevelComponent;

            DeviceCollection devices = DanteDevicesHost.Instance.HostedDevices;
            devices.HostedDeviceIntegrated += HandleDeviceAdded;
            devices.RemovedDevice += HandleDeviceRemoved;
        }
        /// <summary>
        /// Gets the name of the diagnostics level associated with the device at a given index.
        /// </summary>
        /// <param name="deviceIndex">Index of the device.</param>
        /// <returns>The name of the diagnostics level.</returns>
        private static string GetLevelName(int deviceIndex)
        {
            // Level names are "D" plus the invariant-culture index, for example "D3", so names
            // stay stable across locales.
            return "D" + deviceIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets a description of the diagnostics level associated with the device at a given index.
        /// </summary>
        /// <param name="deviceIndex">Index of the device.</param>
        /// <returns>A description of the diagnostics level.</returns>
        private static string GetLevelDescription(int deviceIndex)
        {
            return string.Format("Diagnostics for the device at index {0}.", deviceIndex);
        }

        /// <summary>
        /// Creates the diagnostics command level based off the input data.
        /// </summary>
        /// <param name="deviceIndex">Index of the device to be diagnosed.</param>
        /// <returns>The current diagnostics level.</returns>
        private static CmdLevel CreateCmdLevel(int deviceIndex)
        {
            return new CmdLevel(GetLevelName(deviceIndex), GetLevelDescription(deviceIndex));
        }

        /// <summary>
        /// Adds the device specific commands to the command level.
        /// </summary>
        /// <param name="cmdLevel">The current command level to handle.</param>
        /// <param name="deviceDriver">The device being investigated.</param>
        private static void PopulateCmdLevel(CmdLevel cmdLevel, DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(cmdLevel != null, "cmdLevel != null");
            PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");

            new PRIRORA.IODevice.Diagnostics.IndexedDeviceNameCommand(deviceDriver.Host, deviceDriver.IndexOnHost, cmdLevel);
            new PRIRORA.TempestDante.IODevice.Diagnostics.IndexedDeviceIoSubmitNameCommand(deviceDriver.Host, deviceDriver.IndexOnHost, cmdLevel);

            // Only drivers that are also an ISerialConnectionDeviceHost get the SerialConnection sublevel.
            if (deviceDriver is ISerialConnectionDeviceHost serialConnection)
            {
                SerialConnectionCmdLevel connectionCommands = new SerialConnectionCmdLevel(serialConnection);
                cmdLevel.AddCmd(connectionCommands.CmdLevel);
            }

            PRIRORA.IODevice.Diagnostics.Extensions.AddCommands(deviceDriver, cmdLevel);
        }


        /// <summary>
        /// Handles a newly added Dante device by creating and registering device-specific diagnostics.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event args that identify the device.</param>
        private void HandleDeviceAdded(object sender, DeviceEventArgs e)
        {
            // A driver that is not a DanteDeviceDriver is skipped, since CreateDiagnostics asserts
            // against a null driver.
            if (e.DeviceDriver is DanteDeviceDriver deviceDriver)
            {
                CreateDiagnostics(deviceDriver);
            }
        }

        /// <summary>
        /// Handles a Dante Device being removed from the device collection by removing device specific diagnostics.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">The event args that identify the device.</param>
        private void HandleDeviceRemoved(object sender, DeviceEventArgs e)
        {
            if (e.DeviceDriver is DanteDeviceDriver deviceDriver)
            {
                DestroyDiagnostics(deviceDriver);
            }
        }

        /// <summary>
        /// Creates the device diagnostics for the given device.
        /// </summary>
        /// <param name="deviceDriver">The device to create the diagnostics for. Must be a supported Dante device.</param>
        /// <returns>True if diagnostics was created, otherwise, false.</returns>
        public bool CreateDiagnostics(DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);

            ushort deviceIndex = deviceDriver.IndexOnHost;

            // The lock keeps the check, the insert and the menu registration atomic, because add
            // and remove events may arrive on different threads.
            lock (deviceCmdLevels)
            {
                // Only one level is kept per host index, so a second device reporting the same
                // index is ignored and false is returned.
                if (deviceCmdLevels.ContainsKey(deviceIndex))
                {
                    return false;
                }

                CmdLevel cmdlevel = CreateCmdLevel(deviceIndex);
                // The level is fully populated before it is published to the root level, so users
                // never see a partial menu.
                PopulateCmdLevel(cmdlevel, deviceDriver);

                deviceCmdLevels[deviceIndex] = cmdlevel;

                topLevelComponent.RootLevel.AddCmd(cmdlevel);
            }

            return true;
        }


        /// <summary>
        /// Destroys the device diagnostics for the device driver.
        /// </summary>
        /// <param name="deviceDriver">The device driver to raze diagnostics for.</param>
        /// <returns>True if the device diagnostics were destroyed, otherwise, false.</returns>
        public bool DestroyDiagnostics(DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);

            ushort deviceIndex = deviceDriver.IndexOnHost;

            lock (deviceCmdLevels)
            {
                CmdLevel cmdlevel;
                // The level is found by index, not by driver identity, so removing any driver with
                // that index removes the level.
                if (!deviceCmdLevels.TryGetValue(deviceIndex, out cmdlevel))
                {
                    return false;
                }

                // The level is removed from the menu before the map entry is dropped, both under
                // the lock, so a concurrent add for the same index cannot race in between.
                topLevelComponent.RootLevel.RemoveCmd(cmdlevel);

                deviceCmdLevels.Remove(deviceIndex);
            }

            return true;
        }
    }
}
