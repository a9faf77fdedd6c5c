namespace DanteUpdateServer
{
	using System;
	using System.Threading;
	using PRIRORA.UtilsLib;

	/// <summary>
	/// Task for awaiting the device protect mode of a given component to take the value of a given goal state.
	/// </summary>
	internal sealed class DeviceProtectModeAwaitTask : TaskRunner<Boolean>
	{
		#region Fields

		private readonly Boolean goalState;
		private Boolean state;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceProtectModeAwaitTask"/> class.
		/// </summary>
		/// <param name="component">The device protect mode component.</param>
		/// <param name="goalState">The goalstate to await.</param>
		public DeviceProtectModeAwaitTask(DeviceProtectModeComponent component, Boolean goalState)
			: base("DanteUpdateServer.Communication.DeviceProtectMode")
		{
			this.goalState = goalState;
			// Subscribe before reading the initial state, so a change arriving in between is not
			// missed.
			component.DeviceProtectModeChanged += this.HandleDeviceProtectModeChanged;
			component.GetLastReceivedState(out this.state);
		}

		/// <summary>
		/// The callback for the task.
		/// </summary>
		/// <returns><c>true</c> if the task completes; otherwise, <c>false</c>.</returns>
		protected override Boolean TaskCallback()
		{
			// Polls every 100 ms until the goal is reached; only cancellation ends the loop with
			// false, and there is no timeout inside this loop.
			while (!this.Cancellation.IsCancellationRequested)
			{
				if (this.state == this.goalState)
				{
					return true;
				}

				// Poll the state ten times per second.
				Thread.Sleep(100);
			}

			return false;
		}

		private void HandleDeviceProtectModeChanged(Object sender, EventArgs e)
		{
			((DeviceProtectModeComponent)sender).GetLastReceivedState(out this.state);
		}
	}
}
