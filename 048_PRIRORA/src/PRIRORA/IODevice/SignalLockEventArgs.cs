/*
 * Event payload that adds a port lock status to the redundancy rank and index held by its base
 * class; ToString puts the status before the base text.
 */
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.IODevice
{
    public class SignalLockEventArgs : RedundantEnvironmentResourceEventArgs
    {
        public SignalLockEventArgs(RedundancyRank environmentRedundancyRank, int index, PortLock status) :
            base(environmentRedundancyRank, index) => Status = status;

        public PortLock Status { get; }

        public override string ToString() => $"{Status} at {base.ToString()}";
    }
}
