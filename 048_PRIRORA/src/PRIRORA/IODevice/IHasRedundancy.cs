using System;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// A component of a redundant pair that reports changes of its redundancy.
    /// </summary>
    public interface IHasRedundancy
    {
        string UserFriendlyName { get; }

        event EventHandler<RedundancyEventArgs> RedundancyChanged;
    }
}
