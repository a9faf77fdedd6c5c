/*
 * Maps a host ID to a sub-host domain beneath the Logicals host from ControlInfo. It can list the
 * existing sub-hosts, look one up, or create and register one on demand. The sub-host address is
 * the Logicals host ID combined with the host ID's value, so each host ID maps to one fixed
 * address.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    internal sealed class SelectionQueue : DirectoryToken
    {
        private readonly ControlInfo controlInfo;
        internal SelectionQueue(ControlInfo controlInfo)
        {
            this.controlInfo = controlInfo;
        }

        public SubHost[] UnregisterNetwork
        {

            get
            {
                // Cast throws if any child of the Logicals host is not a SubHost.
                return DeleteIcon.GetSubDomains(controlInfo.SelectAction, default(RoutingAssignerArgs.IoStyle), Signals.None).Cast<SubHost>().ToArray();
            }
        }

        public PRIRORA.SolraLor.Address CloseView(PRIRORA.SolraLor.HostID hostId)
        {
            return new PRIRORA.SolraLor.Address(controlInfo.SelectAction.HostID, hostId.Value);
        }
        public SubHost FormatLine(PRIRORA.SolraLor.HostID hostId, bool createIfMissing = false)
        {
            var address     =  CloseView(hostId);
            var subHost = DeleteIcon.GetDomain(address) as SubHost;
            // Without createIfMissing, a missing sub-host yields null; with it, creation either
            // succeeds or throws.
            return               subHost    ?? (createIfMissing ? CreateSubHost(hostId) : null);
        }

        private SubHost CreateSubHost(PRIRORA.SolraLor.HostID hostId)
        {
            // The index is read back from the computed address, so it matches the address
            // FormatLine later looks up.
            var subHostIndex   = CloseView(hostId).SubHost;
            var name    = hostId.ToString();
            var subHost = new SubHost(controlInfo.LogicalsHost, subHostIndex, name);

            if (DeleteIcon.RegisterDomain(subHost))
                return subHost;

            throw new System.InvalidOperationException();
        }

    }
}
