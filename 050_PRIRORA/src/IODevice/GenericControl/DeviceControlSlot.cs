/*
 * Binds one device driver at a time to a numbered slot. It builds a control component from each
 * registered factory and connects the driver's parameters at slot level. It also groups the
 * driver's IOs by number into per-channel controllers. Changing the driver tears down the old
 * bindings before setting up the new ones, then hands the driver to every component, all under one
 * lock.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace IODevice.GenericControl
{
	internal sealed class DeviceControlSlot
	{
		private readonly object syncRoot = new object();
		/// <summary>
		/// Keyed by IO number; entries are created on demand and never removed, so a later driver
		/// reuses them.
		/// </summary>
		private readonly Dictionary<int, ControlChannel> channels = new Dictionary<int, ControlChannel>();
		private readonly IDeviceControlComponent[] components;
		private readonly AssignerRegularity regularity;
		private readonly int slotNumber;
		private readonly ParameterRangeController parameterController;
		private DeviceDriverBase deviceDriver;

		public DeviceControlSlot(AssignerRegularity regularity, int index)
		{
			this.regularity = regularity;
			// Slot numbers are one-based: index 0 gives slot 1, which feeds both component numbers
			// and function ids.
			this.slotNumber = index + 1;
			// Only factories registered before this constructor runs are used, because the array
			// is built once here.
			this.components = DeviceControlComponentFactoryRegistry.Instance.Factories.Select(BuildComponent).ToArray();
			this.parameterController = new ParameterRangeController(CreateFunctionIdFactory());
		}

		public DeviceDriverBase DeviceDriver
		{
			get { lock(this.syncRoot) return this.deviceDriver; }
			set
			{
				lock(this.syncRoot)
				{
					if(this.deviceDriver == value)
					{
						return;
					}
					// The old driver is released before the field is overwritten, since teardown
					// reads its parameter and IO lists.
					if(this.deviceDriver != null)
					{
						DisconnectDeviceParameters(this.deviceDriver);
						RemoveChannels(this.deviceDriver.SelectAllIO());
					}
					this.deviceDriver = value;
					if(this.deviceDriver != null)
					{
						ConnectDeviceParameters(this.deviceDriver);
						AddChannels(this.deviceDriver.SelectAllIO());
					}
					UpdateComponents();
				}
			}
		}

		/// <summary>
		/// Channel number 0 is used by the slot-wide controller, and channel controllers pass their
		/// IO number.
		/// </summary>
		private FunctionIdFactory CreateFunctionIdFactory(int channelNumber = 0) { return new FunctionIdFactory(this.regularity, this.slotNumber, channelNumber); }

		private void UpdateComponents()
		{
			foreach(IDeviceControlComponent handler in this.components)
			{
				handler.DeviceDriver = this.deviceDriver;
			}
		}

		private void ConnectDeviceParameters(DeviceDriverBase driver) { this.parameterController.ConnectParameters(driver.NetHost, driver.SelectNetParameters()); }

		private void DisconnectDeviceParameters(DeviceDriverBase driver) { this.parameterController.DisconnectParameters(driver.SelectNetParameters()); }

		private void AddChannels(IEnumerable<DeviceIO> deviceIOs)
		{
			// Two IOs both numbered 3 share one ControlChannel whose function ids use channel 3.
			foreach(IGrouping<ushort, DeviceIO> group in deviceIOs.GroupBy(deviceIO => deviceIO.Number))
			{
				ControlChannel channel;
				if(!this.channels.TryGetValue(group.Key, out channel))
				{
					this.channels[group.Key] = channel = new ControlChannel(CreateFunctionIdFactory(group.Key));
				}
				foreach(DeviceIO io in group)
				{
					// ControlChannel.Add throws if the same IO is added twice.
					channel.Add(io);
				}
			}
		}

		private void RemoveChannels(IEnumerable<DeviceIO> deviceIOs)
		{
			foreach(IGrouping<ushort, DeviceIO> group in deviceIOs.GroupBy(deviceIO => deviceIO.Number))
			{
				// Numbers with no channel are skipped, and Remove's false result for unknown IOs
				// is ignored.
				if(!this.channels.TryGetValue(group.Key, out ControlChannel channel))
				{
					continue;
				}
				foreach(DeviceIO io in group)
				{
					channel.Remove(io);
				}
			}
		}

		private IDeviceControlComponent BuildComponent(IBuildsDeviceControlComponent factory) { return factory.Build(this.regularity, this.slotNumber); }
	}
}
