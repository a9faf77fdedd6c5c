/*
 * Keeps one device driver's parameters and channels wired into parameter range controllers, and
 * hands the current driver to every device control component built from the registered factories.
 * Setting UpdateQueue under a lock disconnects the old driver's parameters and channels, connects
 * the new driver's, then pushes the new driver to each component. Channel parameters are grouped
 * by channel number into FormTree instances that persist once created.
 */
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;

namespace IODevice.GenericControl
{
    internal sealed class DirectoryLoader
    {
        private readonly IDeviceControlComponent[] components;
        private readonly AssignerRegularity regularity;
        private readonly int index;
        private readonly object syncRoot = new object();

        /// <summary>
        /// Holds one FormTree per channel number, created on first use in AddChannels and never
        /// removed, so later drivers reuse the same tree and id factory for a given number.
        /// </summary>
        private readonly Dictionary<int, FormTree> numberedControllers = new
            Dictionary<int, FormTree>();

        private readonly ParameterRangeController driverController;
        private DeviceDriverBase deviceDriver;

        public DirectoryLoader(AssignerRegularity regularity, int index)
        {
            this.regularity = regularity;
            // The index is stored one-based, so an index of 0 becomes 1; this value feeds both the
            // component factories and every FunctionIdFactory.
            this.index = index + 1;

            components = DeviceControlComponentFactoryRegistry.Instance.Factories
                .Select(BuildComponent).ToArray();
            // Driver-level parameters use number 0 in their ids, while each channel tree uses its
            // channel's own number.
            driverController = new ParameterRangeController(CreateIdFactory());
        }

        public DeviceDriverBase UpdateQueue
        {
            get { lock (syncRoot) return deviceDriver; }
            set
            {
                lock (syncRoot)
                {
                    // Reassigning the current driver returns early, leaving connections and
                    // components untouched.
                    if (deviceDriver == value) return;
                    if (deviceDriver != null)
                    {
                        DisconnectDriver(deviceDriver);
                        // The old driver is fully disconnected and its channels removed before the
                        // new one is connected, so two drivers' parameters are never wired at the
                        // same time.
                        RemoveChannels(deviceDriver.SelectAllIO());
                    }
                    deviceDriver = value;
                    if (deviceDriver != null)
                    {
                        ConnectDriver(deviceDriver);
                        AddChannels(deviceDriver.SelectAllIO());
                    }
                    UpdateComponents();
                }
            }
        }

        private FunctionIdFactory CreateIdFactory(int number = 0)
        {
            return new FunctionIdFactory(regularity, index, number);
        }

        private void UpdateComponents()
        {
            foreach (var component in components)
                component.DeviceDriver = deviceDriver;
        }

        private void ConnectDriver(DeviceDriverBase driver)
        {
            driverController.ConnectParameters(driver.NetHost, driver.ConnectConfig());
        }

        private void DisconnectDriver(DeviceDriverBase driver)
        {
            driverController.DisconnectParameters(driver.ConnectConfig());
        }

        private void AddChannels(IEnumerable<DeviceIO> channels)
        {
            foreach (var group in channels.GroupBy(channel => channel.Number))
            {
                FormTree builder;
                // A channel number seen for the first time gets a new tree with its own id factory
                // before any parameters are added to it.
                if (!numberedControllers.TryGetValue(group.Key, out builder))
                    numberedControllers[group.Key] = builder = new FormTree(CreateIdFactory(group.Key));
                foreach (var element in group)
                    builder.QuoteSolution(element);
            }
        }

        private void RemoveChannels(IEnumerable<DeviceIO> channels)
        {
            foreach (var group in channels.GroupBy(channel => channel.Number))
            {
                FormTree builder;
                if (!numberedControllers.TryGetValue(group.Key, out builder)) continue;
                foreach (var element in group)
                    builder.PrintEditor(element);
            }
        }

        private IDeviceControlComponent BuildComponent(IBuildsDeviceControlComponent factory)
        {
            return factory.Build(regularity, index);
        }
    }
}
