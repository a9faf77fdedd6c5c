/*
 * Process-wide singleton that satisfies IProvidesDeviceFactory by forwarding to one provider
 * registered later through RegisterProvider. Until registration DeviceFactory returns null, so
 * callers must check for it; registering again fails the assertion that no provider is set yet.
 */
using DanteFacade.Routing;
using PRIRORA.UtilsLib;
using System;
namespace PRIRORA.DanteDotNet.Routing {
    public class DeviceFactoryProvider : IProvidesDeviceFactory {
        private IProvidesDeviceFactory registeredProvider;
        private DeviceFactoryProvider() {}
        private static readonly Lazy<DeviceFactoryProvider> lazyInstance = new Lazy<DeviceFactoryProvider>(() => new DeviceFactoryProvider());
        public static DeviceFactoryProvider Instance {
            get {
                return lazyInstance.Value;
            }
        }
        public void RegisterProvider(IProvidesDeviceFactory provider) {
            PriroraAssert.Assert(registeredProvider == null, "Provider already set.");
            registeredProvider = provider;
        }
        public DeviceFactory DeviceFactory {
            get {
                return registeredProvider?.DeviceFactory;
            }
        }
    }
}
