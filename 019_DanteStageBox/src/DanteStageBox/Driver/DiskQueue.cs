/*
 * Base class for builders that turn an IoFamilyProfile into numbered channel objects.
 * BuildDeviceIO produces channels only for a Source-style profile. It creates one channel per
 * number from 1 to Count, and each one comes from the subclass's CloseDevice with the profile's
 * slot and Resources.ProcessDevice. Count and Resources must be set before building.
 */
using System;
using System.Linq;
using PRIRORA.EnumLibrary;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.DeviceControl;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Properties;
using PRIRORA.NetworkTypes;

namespace DanteStageBox.Driver
{
	internal abstract class DiskQueue<TDeviceIO> : DeviceIOBuilder where TDeviceIO : DeviceIO
	{
		private ushort count;
		private MenuItem resources;

		// construction

		protected DiskQueue() { }

		// IRoutingBuilder implimentation

		public ushort Count
		{
			get { return count; }
			set { count = value; }
		}

		public MenuItem Resources
		{
			get { return resources; }
			set { resources = value; }
		}

		public sealed override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
		{
			var command = new CommandEventArgs()
			{
				profile = ioFamilyProfile,
				owner = this,
			};
			// Channels are created only for the Source style; any other style gets an
			// empty array.
			if (command.profile.IoStyle == RoutingAssignerArgs.IoStyle.Source)
			{
				// Example: a Count of 3 yields channel numbers 1, 2 and 3, and a Count of 0 yields
				// an empty array.
				return Enumerable.Range(1, Count).Select(command.FormatMenuItem).Cast<DeviceIO>().ToArray();
			}
			return new DeviceIO[] { };
		}

		// implementation

		protected abstract TDeviceIO CloseDevice(Slot slot, int channelNumber, ParameterRangeBuilder rangeBuilder);

		/// <summary>
		/// Holds the owner and the profile, so that FormatMenuItem can be passed to Select as a
		/// method group.
		/// </summary>
		private sealed class CommandEventArgs
		{
			public DiskQueue<TDeviceIO> owner;
			public IoFamilyProfile profile;

			public TDeviceIO FormatMenuItem(int channelNumber)
			{
				// Resources is read once per channel. If it is null, this throws as soon as Count
				// is above zero.
				return owner.CloseDevice(profile.Slot, channelNumber, owner.Resources.ProcessDevice);
			}
		}
	}
}
