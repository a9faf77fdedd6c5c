/*
 * Holds one shared ConMon client, which arrives through SetConMonClient and is read back through
 * the explicit IProvidesConMonClient.ConMonClient property. ClientChanged is raised after every
 * assignment, even when the same client is set again.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.DanteUpdateServer;

namespace DanteUpdateServer
{
    [Export(typeof(IProvidesConMonClient))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IRequiresConMonClient))]
    internal sealed class ConMonClientProvider : IProvidesConMonClient, IRequiresConMonClient
    {
        private PRIRORA.DanteDotNet.ConMon.Client conMonClient;
        PRIRORA.DanteDotNet.ConMon.Client IProvidesConMonClient.ConMonClient => conMonClient;

        public event EventHandler ClientChanged;

        private void OnClientChanged() => ClientChanged?.Invoke(this, EventArgs.Empty);

        public void SetConMonClient(PRIRORA.DanteDotNet.ConMon.Client client)
        {
            // The field is stored before the event fires, so handlers that read ConMonClient
            // already see the new client.
            conMonClient = client;
            OnClientChanged();
        }
    }
}
