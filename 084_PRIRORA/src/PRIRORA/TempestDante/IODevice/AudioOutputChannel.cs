using System;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.TempestDante.IODevice
{
	/// <summary>
	/// Represents an abstract audio output channel of a Dante audio device.
	/// </summary>
	/// <typeparam name="TParameterId">The type of enum containing all of the device parameter ids for this device type.</typeparam>
	/// <seealso cref="PRIRORA.TempestDante.IODevice.AudioChannel{TParameterId}" />
	public abstract class AudioOutputChannel<TParameterId> : AudioChannel<TParameterId>
		where TParameterId : struct
	{
		#region Initialization

		/// <summary>
		/// Initializes a new instance of the <see cref="AudioOutputChannel{TParameterId}"/> class.
		/// </summary>
		/// <param name="domainsProvider">The domains provider.</param>
		protected AudioOutputChannel(IProvidesChannelDomains domainsProvider)
			: base(domainsProvider)
		{

		}

		#endregion Initialization

		#region AudioChannel<TParameterId>

		/// <summary>
		/// Registers for label changes.
		/// </summary>
		/// <remarks>
		/// This is called for each intialized subscription channel, and so should be called
		/// in the <see cref="BaseChannel.OnDiscoveryComplete"/> method.
		/// </remarks>
		public override void RegisterForLabelChanges()
		{
			base.RegisterForLabelChanges();

			// On a receive channel the label is the channel name itself, so name changes are what
			// refresh it.
			if (RoutingChannel is RxChannel rxChannel)
			{
				rxChannel.NameChanged += OnNameChanged;
			}
		}

		/// <summary>
		/// Unregisters for label changes.
		/// </summary>
		public override void UnregisterForLabelChanges()
		{
			// Detaches from the routing channel before the base unhooks the parameter, the reverse
			// of the order used when registering.
			if (RoutingChannel is RxChannel rxChannel)
			{
				rxChannel.NameChanged -= OnNameChanged;
			}

			base.UnregisterForLabelChanges();
		}

		/// <summary>
		/// Requests the device to change the label.
		/// </summary>
		/// <param name="newLabel">The new label.</param>
		/// <param name="actionOnFailure">An action to take place should the check fail.</param>
		/// <returns>
		///   <c>true</c> if the request succeeded, otherwise, <c>false</c>.
		/// </returns>
		public override bool RequestSetLabel(string newLabel, Action actionOnFailure)
		{
			void CallbackRaised(DanteFacade.Routing.ApplyStringRequest request)
			{
				if (!request.WasSuccessful)
				{
					actionOnFailure?.Invoke();
				}
			}

			// Setting a label renames the receive channel; without a receive channel false is
			// returned and no request is sent.
			return RoutingChannel is RxChannel rxChannel && rxChannel
				.RequestSetName(new DanteFacade.Routing.ApplyStringRequest(newLabel)
				{
					Callback = CallbackRaised
				});
		}

		/// <summary>
		/// Requests the device to remove the label, effectively reverting to the default name.
		/// </summary>
		/// <param name="actionOnFailure">An action to take place should the check fail.</param>
		/// <returns>
		///   <c>true</c> if the request succeeded, otherwise, <c>false</c>.
		/// </returns>
		public override bool RequestRemoveLabel(Action actionOnFailure)
		{
			void CallbackRaised(DanteFacade.Request request)
			{
				if (!request.WasSuccessful)
				{
					actionOnFailure?.Invoke();
				}
			}

			// Removing the label removes the channel's custom name; without a receive channel
			// false is returned.
			return RoutingChannel is RxChannel rxChannel && rxChannel
				.RequestRemoveName(new DanteFacade.BlankRequest
				{
					Callback = CallbackRaised
				});
		}

		private void OnNameChanged(object module, EventArgs args)
		{
			RefreshLabel();
		}

		/// <summary>
		/// Generates the label contained by the label parameter based on this instance's state.
		/// </summary>
		/// <returns>
		/// The newly generated label.
		/// </returns>
		protected override string GenerateLabel()
		{
			// The receive channel's name is the label. Without a receive channel the base gives an
			// empty label.
			return RoutingChannel is RxChannel rxChannel
				? rxChannel.Name
				: base.GenerateLabel();
		}

		#endregion AudioChannel<TParameterId>
	}
}
