/*
 * Exposes a single read-only DeviceFactory property for implementers to provide.
 */
using DanteFacade.Routing;
using PRIRORA.DanteDotNet.Browsing;

namespace PRIRORA.DanteDotNet.Routing
{
    public interface IProvidesDeviceFactory
    {
        DeviceFactory DeviceFactory { get; }
    }
}
