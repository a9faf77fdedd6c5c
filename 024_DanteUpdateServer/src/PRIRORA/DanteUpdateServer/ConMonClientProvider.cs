using System;
using System.ComponentModel.Composition;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using IProvidesConMonClient = PRIRORA.DanteSerialUpdate.IProvidesConMonClient;

namespace PRIRORA.DanteUpdateServer
{
	/// <summary>
	/// Makes ConMon client available to other objects as required and is itself a ConMon client.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(IProvidesConMonClient))]
	[Export(typeof(IRequiresConMonClient))]
	internal sealed class ConMonClientProvider : IProvidesConMonClient, IRequiresConMonClient
	{
		/// <summary>
		/// Gets the ConMon Client.
		/// </summary>
		Client IProvidesConMonClient.ConMonClient => conMonClient;

		/// <summary>
		/// Raised when ConMon Client instance becomes available.
		/// </summary>
		public event EventHandler ClientChanged;

		/// <summary>
		/// Handlers are invoked on the thread that calls SetConMonClient.
		/// </summary>
		private void OnClientChanged()
		{
			ClientChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Sets the ConMon client and notifies the importers if required.
		/// </summary>
		public void SetConMonClient(Client client)
		{
			// The event is raised on every call, including when the same client is set again or
			// the client is set to null.
			conMonClient = client;
			OnClientChanged();
		}
		private Client conMonClient;
	}
}
