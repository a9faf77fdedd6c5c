namespace IODevice
{
	using PRIRORA.IODevice;
	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.Domains;
	using PRIRORA.SolraLor.Permissions;
	using PRIRORA.Severity;
	using System.Diagnostics;


	/// <summary>
	/// Support object to simplify the process of managing the permission objects owned by the device.
	/// </summary>
	/// <remarks>
	/// Working with access to a particular device on a network involves a number of steps and will eventually
	/// require the management of a number of objects that control access to that device. This class helps to
	/// simplify the process by hiding a lot of the work from derived classes.
	/// </remarks>
	internal class ControlContext : DeviceDriverPropertyManager
	{
		public ControlContext(DeviceDriverBase driver)
			: base(driver)
		{
		}

		/// <summary>
		/// With no transmit right every requested level falls back to zero.
		/// </summary>
		Priority RequestedPriority { get { return HostCanTransmitToDevice ? Priority.High : 0; } }
		OwnerLevel RequestedOwnerLevel { get { return HostCanTransmitToDevice ? OwnerLevel.Yellow : 0; } }
		ControlLevel RequestedControlLevel { get { return HostCanTransmitToDevice ? ControlLevel.Lowest : 0; } }

		Host GetLocalHost(IEnvironment environment)
		{
			return environment.Services.Get<Host>("LocalHost");
		}

		/// <summary>
		/// Adjusts the access permission the device driver holds on its associated device.
		/// </summary>
		/// <param name="environment">The environment providing the network services.</param>
		/// <returns>Returns TRUE if the permission was adjusted; otherwise FALSE.</returns>
		public bool ToggleToolbox(IEnvironment environment)
		{
			var dd = DeviceDriver;
			if (dd == null)
			{
				return false;
			}

			var permsLib =
				environment.Services.Get<IManagesNetwork>();

			var result =
				permsLib.Permissions.Adjust(BuildPermission(environment));

			if (result != Result.ActionCompleted)
			{
				dd.Trace.TraceEvent(TraceEventType.Error, 0, "Failed to adjust permission: {0}", result);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Registers the access permission the device driver needs on its associated device.
		/// </summary>
		/// <param name="environment">The environment providing the network services.</param>
		/// <returns>Returns TRUE if the permission was registered; otherwise FALSE.</returns>
		public bool PublishDirectory(IEnvironment environment)
		{
			var dd = DeviceDriver;
			if (dd == null)
			{
				return false;
			}

			var permission = BuildPermission(environment);
			if (permission == null)
			{
				dd.Trace.TraceEvent(TraceEventType.Error, 0, "Failed to build permission for {0}", dd);
				return false;
			}

			var permsLib = environment.Services.Get<IManagesNetwork>();

			var result =
				permsLib.Permissions
					.Register(permission);

			if (result != Result.ActionCompleted)
			{
				dd.Trace.TraceEvent(TraceEventType.Error, 0, "Failed to register permission: {0}", result);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Releases the permission from the local host to the device and reports whether the
		/// network service completed it.
		/// </summary>
		public bool ReduceStore(IEnvironment environment)
		{
			// No null check on the driver here, unlike the other two calls.
			var address = GetLocalHost(environment).Address;

			return
				environment.Services.Get<IManagesPermissions>().Deregister(address, DeviceAddress) == Result.ActionCompleted;
		}

		Permission BuildPermission(IEnvironment environment)
		{
			var from = GetLocalHost(environment).Address;

			// The local host is always the source and the device the target.
			return new Permission(from, DeviceAddress, RequestedOwnerLevel, RequestedPriority, RequestedControlLevel);
		}
	}
}
