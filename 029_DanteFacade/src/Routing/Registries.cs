using System;

namespace DanteFacade.Routing
{
    /// <summary>
    /// The decompiler's name for the registry of <see cref="DeviceFactory"/> instances by their
    /// native devices handle (an instance of the C++/CLI registry template).
    /// </summary>
    internal sealed class go : Registry<DeviceFactory>
    {
        public unsafe bool Deregister(DeviceFactory.Id key)
        {
            return Deregister(new IntPtr(key.Value));
        }
    }

    /// <summary>
    /// The decompiler's name for the registry of <see cref="TxLabel"/> instances by their native
    /// label handle (an instance of the C++/CLI registry template).
    /// </summary>
    internal sealed class gk : Registry<TxLabel>
    {
        public unsafe bool Deregister(TxLabel.Id key)
        {
            return Deregister(new IntPtr(key.Value));
        }
    }
}
