using System;
using System.Linq;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.TempestDante.IODevice
{
	/// <summary>
	/// Represents an abstract audio input channel of a Dante audio device.
	/// </summary>
	/// <typeparam name="TParameterId">The type of enum containing all of the device parameter ids for this device type.</typeparam>
	/// <seealso cref="PRIRORA.TempestDante.IODevice.AudioChannel{TParameterId}" />
	public abstract class AudioInputChannel<TParameterId> : AudioChannel<TParameterId>
		where TParameterId : struct
	{
		#region Initialization

		/// <summary>
		/// Initializes a new instance of the <see cref="AudioInputChannel{TParameterId}"/> class.
		/// </summary>
		/// <param name="domainsProvider">The domains provider.</param>
		protected AudioInputChannel(IProvidesChannelDomains domainsProvider)
			: base(domainsProvider)
		{

		}

		#endregion Initialization

		#region AudioChannel<TParameterId>

		/// <summary>
		/// This should be called after base.OnDiscoveryComplete().
		/// </summary>
		public override void RegisterForLabelChanges()
		{
			base.RegisterForLabelChanges();

			// Only a transmit channel raises label events; with any other routing channel only the
			// label parameter is watched.
			if (RoutingChannel is TxChannel txChannel)
			{
				txChannel.LabelsChanged += OnLabelsChanged;
			}
		}

		/// <summary>
		/// This should be called before base.OnDiscoveryComplete().
		/// </summary>
		public override void UnregisterForLabelChanges()
		{
			// Detaches from the routing channel before the base unhooks the parameter, the reverse
			// of the order used when registering.
			if (RoutingChannel is TxChannel txChannel)
			{
				txChannel.LabelsChanged -= OnLabelsChanged;
			}

			base.UnregisterForLabelChanges();
		}

		/// <summary>
		/// Requests the device to change the label.
		/// </summary>
		/// <param name="newLabel">The new label.</param>
		/// <param name="actionOnFailure">An action to take place should the check fail.</param>
		/// <returns><c>true</c> if the request succeeded, otherwise, <c>false</c>.</returns>
		public override bool RequestSetLabel(string newLabel, Action actionOnFailure)
		{
			// The device answers later through this callback; a failed answer restores the old
			// label through actionOnFailure.
			DanteFacade.RequestCallback<DanteFacade.Routing.ApplyStringRequest> CallbackRaised = request =>
			{
				if (!request.WasSuccessful)
				{
					actionOnFailure?.Invoke();
				}
			};

			// Returns false with no request when the routing channel is not a transmit channel, so
			// the caller restores the label.
			return RoutingChannel is TxChannel txChannel && txChannel
				.RequestSetLabel(new DanteFacade.Routing.ApplyStringRequest(newLabel)
				{
					Callback = CallbackRaised
				});
		}

		/// <summary>
		/// Requests the device to remove the label, effectively reverting to the default name.
		/// </summary>
		/// <param name="actionOnFailure">An action to take place should the check fail.</param>
		/// <returns><c>true</c> if the request succeeded, otherwise, <c>false</c>.</returns>
		public override bool RequestRemoveLabel(Action actionOnFailure)
		{
			void CallbackRaised(DanteFacade.Request request)
			{
				if (!request.WasSuccessful)
				{
					actionOnFailure?.Invoke();
				}
			}

			// Same rule as setting: without a transmit channel nothing is sent and false is
			// returned.
			return RoutingChannel is TxChannel txChannel && txChannel
				.RequestRemoveLabel(new DanteFacade.BlankRequest
				{
					Callback = CallbackRaised
				});
		}

		/// <summary>
		/// Any label change on the network channel regenerates the label and the component name.
		/// </summary>
		private void OnLabelsChanged(object module, EventArgs args)
		{
			RefreshLabel();
		}

		/// <summary>
		/// Generates the name based on the state of the label parameter.
		/// </summary>
		protected override string GenerateName()
		{
			// The long "(Compensated)" suffix is shortened to "(Comp)", e.g. "In 1 (Compensated)"
			// gives "In 1 (Comp)". Without a transmit channel the channel number is used.
			return RoutingChannel is TxChannel txChannel
				? txChannel.Name.Replace("(Compensated)", "(Comp)")
				: base.GenerateName();
		}

		/// <summary>
		/// Generates the label contained by the label parameter based on this instance's state.
		/// </summary>
		protected override string GenerateLabel()
		{
			// Only the first label is used, or null when there are none. Without a transmit
			// channel the fallback is the generated name, not an empty label.
			return RoutingChannel is TxChannel txChannel
				? txChannel.Labels.Values.FirstOrDefault()
				: base.GenerateName();
		}

		#endregion AudioChannel<TParameterId>
	}
}
