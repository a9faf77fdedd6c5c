using System;

namespace DanteFacade.Routing
{
    /// <summary>
    /// The registry of <see cref="DeviceFactory"/> instances by their
    /// native devices handle (an instance of the C++/CLI registry template).
    /// </summary>
    internal sealed class DeviceFactoryRegistry : Registry<DeviceFactory>
    {
        public unsafe bool Deregister(DeviceFactory.Id key)
        {
            return Deregister(new IntPtr(key.Value));
        }
    }

    /// <summary>
    /// The registry of <see cref="TxLabel"/> instances by their native
    /// label handle (an instance of the C++/CLI registry template).
    /// </summary>
    internal sealed class TxLabelRegistry : Registry<TxLabel>
    {
        public unsafe bool Deregister(TxLabel.Id key)
        {
            return Deregister(new IntPtr(key.Value));
        }
    }
}
