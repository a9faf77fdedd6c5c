using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;

namespace PRIRORA.TempestDante.IODevice
{
	/// <summary>
	/// Represents an abstract audio channel of a Dante audio device.
	/// </summary>
	/// <typeparam name="TParameterId">
	/// The type of enum containing all of the device parameter ids for this device type.
	/// </typeparam>
	/// <seealso cref="PRIRORA.TempestDante.IODevice.INamed" />
	public abstract class AudioChannel<TParameterId> : DanteDeviceIO<TParameterId>, INamed, IMeterable
		where TParameterId : struct
	{
		#region Private Fields

		private MeterSlotDeviceParameter meterSlotParameter;
		private SignalOverloadFlagDeviceParameter signalOverloadFlagParameter;

		#endregion Private Fields

		#region Initialization

		/// <summary>
		/// Initializes a new instance of the <see cref="AudioChannel{TParameterId}"/> class.
		/// </summary>
		/// <param name="domainsProvider">The domains provider.</param>
		protected AudioChannel(IProvidesChannelDomains domainsProvider)
			: base(domainsProvider)
		{
			// FirstOrDefault leaves either property null when the device exposes no parameter of
			// that type; the members that read them check for null first.
			MeterSlotParameter = DeviceParameters.OfType<MeterSlotDeviceParameter>().FirstOrDefault();
			SignalOverloadFlagParameter = DeviceParameters.OfType<SignalOverloadFlagDeviceParameter>().FirstOrDefault();

			// Runs after both lookups so the overload flag is tied to this channel's meter slot;
			// with no flag parameter, nothing is linked.
			LinkMeterSlotParameter();
		}

		#endregion Initialization

		#region INamed

		/// <summary>
		/// Gets the name parameter.
		/// </summary>
		/// <value>
		/// The name parameter.
		/// </value>
		public abstract StringDeviceParameter NameParameter { get; }

		private void OnLabelValueUpdated(object sender, ParameterValueUpdatedEventArgs<string> args)
		{
			// A null value is never sent to the device; an empty string is sent, as a label
			// removal.
			if (args?.Value is null)
			{
				return;
			}

			void RevertLabel()
				=> LabelChangeRequestFailed(args.OldValue);

			var actionOnFailure = new Action(RevertLabel);

			// An empty label asks the device to drop its label, so the channel falls back to its
			// default name, while any other text is sent as the new label.
			var newLabel = string.IsNullOrEmpty(args.Value)
				? RequestRemoveLabel(actionOnFailure)
				: RequestSetLabel(args.Value, actionOnFailure);

			// A false return means no request was sent, so its callback never runs; the old label
			// is restored here instead.
			if (!newLabel)
			{
				// The restore waits 25 ms on a thread-pool task and does not run inside the
				// handler that raised this change.
				Task
					.Delay(25)
					.ContinueWith(_ => actionOnFailure());
			}
		}

		/// <summary>
		/// Represents the device parameter that describes this audio channel's label.
		/// </summary>
		/// <value>
		/// The device parameter that describes this audio channel's label.
		/// </value>
		public abstract StringDeviceParameter LabelParameter { get; }

		/// <summary>
		/// Registers for label changes.
		/// </summary>
		public virtual void RegisterForLabelChanges()
		{
			var label = LabelParameter;

			if (label != null)
			{
				label.ValueUpdated += OnLabelValueUpdated;
			}
		}

		/// <summary>
		/// Unregisters for label changes.
		/// </summary>
		public virtual void UnregisterForLabelChanges()
		{
			var label = LabelParameter;

			if (label != null)
			{
				label.ValueUpdated -= OnLabelValueUpdated;
			}
		}

		/// <summary>
		/// Generates the name based on the state of the label parameter.
		/// </summary>
		/// <returns>
		/// The newly generated name.
		/// </returns>
		protected virtual string GenerateName()
			=> Number.ToString(CultureInfo.InvariantCulture);

		/// <summary>
		/// Generates the label contained by the label parameter based on this instance's state.
		/// </summary>
		/// <returns>
		/// The newly generated label.
		/// </returns>
		protected virtual string GenerateLabel()
		{
			return string.Empty;
		}

		/// <summary>
		/// Requests the device to change the label.
		/// </summary>
		/// <param name="newLabel">The new label.</param>
		/// <param name="actionOnFailure">An action to take place should the check fail.</param>
		/// <returns><c>true</c> if the request succeeded, otherwise, <c>false</c>.</returns>
		public abstract bool RequestSetLabel(string newLabel, Action actionOnFailure);

		/// <summary>
		/// Requests the device to remove the label, effectively reverting to the default name.
		/// </summary>
		/// <param name="actionOnFailure">An action to take place should the check fail.</param>
		/// <returns><c>true</c> if the request succeeded, otherwise, <c>false</c>.</returns>
		public abstract bool RequestRemoveLabel(Action actionOnFailure);

		/// <summary>
		/// This should be called whenever the callback that triggers the label-change request fails.
		/// </summary>
		/// <param name="oldValue">The old value whose label change failed.</param>
		protected void LabelChangeRequestFailed(string oldValue)
		{
			// Pushes the old value back into the parameter so it matches the device again after a
			// failed change.
			LabelParameter?.ProcessNativeValue(oldValue);
		}

		/// <summary>
		/// Refreshes the name.
		/// </summary>
		public void RefreshName()
			=> NameParameter.ProcessNativeValue(GenerateName());

		/// <summary>
		/// Refreshes the label.
		/// </summary>
		public void RefreshLabel()
		{
			var label = LabelParameter;

			if (label is null)
			{
				return;
			}

			// The name is computed before the label so both can decide which component name is
			// shown.
			var name = GenerateName();
			var newLabel = GenerateLabel();

			label.ProcessNativeValue(newLabel);

			// The label is left out when it is empty, just the channel number (e.g. "3" on channel
			// 3) or the same as the name; otherwise "Mic: Vocals" is shown for name "Mic" and
			// label "Vocals".
			if (string.IsNullOrEmpty(newLabel) ||
				uint.TryParse(newLabel, out var val) && val == Number || newLabel.Equals(name))
			{
				PushComponentName(name);
			}
			else
			{
				PushComponentName(name + ": " + newLabel);
			}
		}

		#endregion INamed

		#region IMeterable

		/// <summary>
		/// Gets or sets the meter parameter.
		/// </summary>
		/// <value>
		/// The meter parameter.
		/// </value>
		public MeterSlotDeviceParameter MeterSlotParameter
		{
			get { return meterSlotParameter; }
			private set { meterSlotParameter = value; }
		}

		/// <summary>
		/// Every signal overload flag parameter of the channel (a compensated channel has more
		/// than one).
		/// </summary>
		public IEnumerable<SignalOverloadFlagDeviceParameter> SignalOverloadFlagParameters => DeviceParameters.OfType<SignalOverloadFlagDeviceParameter>();

		private readonly List<DeviceParameter> autoSnapshotGroup = new List<DeviceParameter>();

		/// <summary>
		/// Joins a parameter held elsewhere (a device-wide one) to the group snapshotted with this channel.
		/// </summary>
		public void RegisterParameterAutoSnapshotGroup(DeviceParameter parameter)
		{
			autoSnapshotGroup.Add(parameter);
		}

		/// <summary>
		/// Gets or sets the flag parameter.
		/// </summary>
		/// <value>
		/// The flag parameter.
		/// </value>
		public SignalOverloadFlagDeviceParameter SignalOverloadFlagParameter
		{
			get { return signalOverloadFlagParameter; }
			private set { signalOverloadFlagParameter = value; }
		}

		/// <summary>
		/// Gives the overload flag a reference to the meter slot, so the two indicators of a
		/// channel stay linked.
		/// </summary>
		private void LinkMeterSlotParameter()
		{
			var flag = SignalOverloadFlagParameter;

			if (flag != null)
			{
				flag.MeterSlotParameter = MeterSlotParameter;
			}
		}

		#endregion IMeterable
	}
}
