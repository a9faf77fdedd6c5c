/*
 * Implements IManagesHosts with fixed answers: GetHostId maps every DeviceID to HostID.Default,
 * AllHosts throws NotSupportedException, and subclasses supply both host-ID allocation events.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;

namespace SolraLor
{
    internal abstract class OutlineSerializer : IManagesHosts
    {
        public Host[] AllHosts
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        public HostID GetHostId(DeviceID deviceId)
        {
            return HostID.Default;
        }

        public abstract event System.EventHandler<HostIdAllocationEventArgs> HostIDToBeAllocated;

        public abstract event System.EventHandler<HostIdAllocationEventArgs> HostIDDeallocated;
    }
}
