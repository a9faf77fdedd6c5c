/*
 * Manages everything for one device slot: the per-device control components, a range controller
 * for device-level parameters, and one ChannelParameterGroup for each channel number. Assigning
 * Device under the lock disconnects the old driver's parameters and channels, connects the new
 * one's, and hands the driver to every component. Components are built once, from the factories
 * registered at construction, so later registrations do not reach existing controllers.
 */
using System.Collections.Generic;
using System.Linq;
using IODevice.GenericControl;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.GenericControl
{
    public sealed class DeviceController
    {
        private readonly object syncRoot = new object();
        private readonly AssignerRegularity regularity;
        private readonly int regular;
        private readonly IDeviceControlComponent[] components;
        /// <summary>
        /// Keyed by channel number. Every IO of the device with the same Number shares one group.
        /// </summary>
        private readonly Dictionary<int, global::IODevice.GenericControl.ChannelParameterGroup> channelGroups = new Dictionary<int, global::IODevice.GenericControl.ChannelParameterGroup>();
        /// <summary>
        /// Device-level parameters use FunctionIds with index 0. Channel groups use their channel
        /// number as the index.
        /// </summary>
        private readonly ParameterRangeController deviceParameters;
        private DeviceDriverBase device;

        internal DeviceController(AssignerRegularity regularity, int index)
        {
            PriroraAssert.Assert(index >= 0);
            this.regularity = regularity;
            // The regular is one-based. Index 0 gives regular 1.
            regular = index + 1;
            // Runs once in the constructor, so the factories must already be registered, for
            // example by DriverComposer.ComposeDriver.
            components = DeviceControlComponentFactoryRegistry.Instance.Factories.Select(BuildComponent).ToArray();
            deviceParameters = new ParameterRangeController(CreateFunctionIdFactory());
        }

        public ParameterController GetParameterControllerForParameter(SolraLor.Parameters.Parameter parameter)
        {
            lock (syncRoot)
            {
                return deviceParameters.GetParameterControllerForParameter(parameter);
            }
        }

        public DeviceDriverBase Device
        {
            get
            {
                lock (syncRoot)
                {
                    return device;
                }
            }

            internal set
            {
                lock (syncRoot)
                {
                    // Re-assigning the same driver, null included, leaves parameters and
                    // components untouched.
                    if (device == value)
                    {
                        return;
                    }

                    // The old driver is torn down before the new one is wired in, so the two
                    // drivers' parameters are never connected at the same time.
                    if (device != null)
                    {
                        DisconnectDeviceParameters(device);
                        DisconnectChannels(device.SelectAllIO());
                    }

                    device = value;

                    if (device != null)
                    {
                        ConnectDeviceParameters(device);
                        ConnectChannels(device.SelectAllIO());
                    }

                    // Runs for null as well, so components are told when the device goes away.
                    UpdateComponents();
                }
            }
        }

        /// <summary>
        /// With no argument, this builds the factory for device-level FunctionIds.
        /// </summary>
        private FunctionIdFactory CreateFunctionIdFactory(int index = 0)
        {
            return new FunctionIdFactory(regularity, regular, index);
        }

        private void UpdateComponents()
        {
            foreach (IDeviceControlComponent component in components)
            {
                component.DeviceDriver = device;
            }
        }

        private void ConnectDeviceParameters(DeviceDriverBase driver)
        {
            PriroraAssert.Assert(driver != null);
            deviceParameters.ConnectParameters(driver.NetHost, driver.SelectNetParameters());
        }

        private void DisconnectDeviceParameters(DeviceDriverBase driver)
        {
            PriroraAssert.Assert(driver != null);
            deviceParameters.DisconnectParameters(driver.SelectNetParameters());
        }

        private void ConnectChannels(IEnumerable<DeviceIO> channels)
        {
            PriroraAssert.Assert(channels != null);
            foreach (var group in channels.GroupBy(io => io.Number))
            {
                global::IODevice.GenericControl.ChannelParameterGroup parameterGroup;
                // Groups are created on first use and kept after their channels are disconnected,
                // so the next driver with the same channel numbers reuses them.
                if (!channelGroups.TryGetValue(group.Key, out parameterGroup))
                {
                    var number = group.Key;
                    channelGroups[number] = parameterGroup = new global::IODevice.GenericControl.ChannelParameterGroup(CreateFunctionIdFactory(number));
                }

                foreach (DeviceIO channel in group)
                {
                    // AddChannel throws if the same channel is already in its group, which can
                    // leave earlier channels connected.
                    parameterGroup.AddChannel(channel);
                }
            }
        }

        private void DisconnectChannels(IEnumerable<DeviceIO> channels)
        {
            PriroraAssert.Assert(channels != null);
            foreach (var group in channels.GroupBy(io => io.Number))
            {
                global::IODevice.GenericControl.ChannelParameterGroup parameterGroup;
                // A number that has no group is skipped. RemoveChannel returns false for channels
                // it never had, and that result is ignored here.
                if (channelGroups.TryGetValue(group.Key, out parameterGroup))
                {
                    foreach (DeviceIO channel in group)
                    {
                        parameterGroup.RemoveChannel(channel);
                    }
                }
            }
        }

        private IDeviceControlComponent BuildComponent(IBuildsDeviceControlComponent factory)
        {
            return factory.Build(regularity, regular);
        }
    }
}
