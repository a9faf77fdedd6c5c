namespace DanteUpdateServer
{
	using System;
	using PRIRORA.DanteSerialUpdate;
	using PRIRORA.WelveZo;
	using PRIRORA.WelveZo.Device;
	using PRIRORA.UtilsLib;

	/// <summary>
	/// Component exposed by Dante devices which supports putting the Dante controller into protect mode.
	/// </summary>
	internal sealed class DeviceProtectModeComponent : IxsaRioComponent
	{
		/// <summary>
		/// URL of this component to be exposed.
		/// </summary>
		public static readonly ComponentId Url = new ComponentId(ParameterId.DeviceProtect);

		public DeviceProtectModeComponent()
			: base(Url, new VersionedActionHistory(DeviceParameterId.DeviceProtect.GetVersionedActions()))
		{
		}

		/// <summary>
		/// Event raised when the device protect mode has been turned on or off.
		/// </summary>
		public event EventHandler DeviceProtectModeChanged;

		/// <summary>
		/// Handles state changes of the device protect mode getter.
		/// </summary>
		/// <param name="state">The new state.</param>
		/// <param name="isStateFromBulkStatus">Whether or not the state is derived from a bulk status.</param>
		/// <returns>Whether or not the state is production (should always be true since state is boolean).</returns>
		protected override Boolean HandleLastReceivedStateChanged(Object state, Boolean isStateFromBulkStatus)
		{
			// Any received state, bulk or not, is passed on to subscribers; awaiters re-read the
			// value themselves.
			this.OnDeviceProtectModeChanged();
			return true;
		}

		private void OnDeviceProtectModeChanged()
		{
			var deviceProtectModeChanged = this.DeviceProtectModeChanged;
			if (deviceProtectModeChanged != null)
			{
				deviceProtectModeChanged(this, EventArgs.Empty);
			}
		}
	}
}
