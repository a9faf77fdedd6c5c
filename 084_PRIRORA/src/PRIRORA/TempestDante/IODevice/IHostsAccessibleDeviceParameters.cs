using System;

using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.TempestDante.IODevice
{
	/// <summary>
	/// Provides access to the device parameters by their ID.
	/// </summary>
	/// <remarks>
	/// Prefer to use the specialized interface that includes the parameter ID type specific to the device in
	/// preference to using this interface.
	/// </remarks>
    public interface IHostsAccessibleDeviceParameters : IHostsDeviceParameters
    {
		/// <summary>
		/// Performs an action on the device parameters.
		/// </summary>
		void PerformActionOnDeviceParameters(Action<DeviceParameter> actionToPerform, Func<DeviceParameter, bool> predicate);

		/// <summary>
		/// True if the host is ready to fulfil device parameter requests.
		/// </summary>
        bool DeviceParametersReady { get; }

		/// <summary>
		/// Notified of changes to the DeviceParametersReady state.
		/// </summary>
        event EventHandler DeviceParametersReadyChanged;
    }

    /// <summary>
    /// Provides specific access to the device parameters by parameter ID for a device type.
    /// </summary>
    public interface IHostsAccessibleDeviceParameters<TParameterId> : IHostsAccessibleDeviceParameters
        where TParameterId : struct
    {
		/// <summary>
		/// Retrieves the device parameters in an enumerated parameters collection.
		/// </summary>
        EnumeratedParametersCollection<TParameterId> ParametersById { get; }

		/// <summary>
		/// Gets a particular device parameter by its ID.
		/// </summary>
        TDeviceParameter GetDeviceParameter<TDeviceParameter>(TParameterId parameterId)
            where TDeviceParameter : DeviceParameter;
    }
}
