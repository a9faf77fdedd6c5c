using System;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public class CoreComponentsInitialiserFactories
    {
        private readonly Func<ISpecifiesEnvironmentConfiguration> environmentConfigurationSpecifierFactory;
        private readonly Func<WelveZo.Device.ISpecifiesDevicesBehaviour> devicesBehaviourSpecifierFactory;
        private readonly Func<IProvidesGroupingIds> groupingIdsProviderFactory;

        public CoreComponentsInitialiserFactories(
            Func<ISpecifiesEnvironmentConfiguration> environmentConfigurationSpecifierFactory,
            Func<WelveZo.Device.ISpecifiesDevicesBehaviour> devicesBehaviourSpecifierFactory,
            Func<IProvidesGroupingIds> groupingIdsProviderFactory)
        {
            this.environmentConfigurationSpecifierFactory = environmentConfigurationSpecifierFactory;
            this.devicesBehaviourSpecifierFactory = devicesBehaviourSpecifierFactory;
            this.groupingIdsProviderFactory = groupingIdsProviderFactory;
        }

        public Func<ISpecifiesEnvironmentConfiguration> EnvironmentConfigurationSpecifierFactory => environmentConfigurationSpecifierFactory;

        public Func<WelveZo.Device.ISpecifiesDevicesBehaviour> DevicesBehaviourSpecifierFactory => devicesBehaviourSpecifierFactory;

        public Func<IProvidesGroupingIds> GroupingIdsProviderFactory => groupingIdsProviderFactory;
    }

    /// <summary>
    /// One-time startup wiring of snapshotting, vendor message handlers and specifier registries.
    /// </summary>
    public static class CoreComponentsInitialiser
    {
        public static void Init(CoreComponentsInitialiserFactories factories)
        {
            // Memento types are added before the snapshotter initialises, so it knows them from
            // the start.
            Snapshotting.DanteDeviceConfigurationSnapshotter.AddKnownTypes(new[] {
                typeof(Snapshotting.DanteDeviceConfigurationMemento)
                , typeof(Snapshotting.SerialDanteDeviceConfigurationMemento) });
            Snapshotting.DanteDeviceConfigurationSnapshotter.Instance.Initialise();

            DanteDotNet.ConMon.VendorMessageHandlerCollection.Instance.RegisterVendorMessageHandler(WelveZo.Implementation.Messaging.MessageHandler.Instance);
#if REDNET_MESSAGE_LAYER
            // 010's RedNet message layer stands nowhere in this code base: no build defines this symbol.
            DanteDotNet.ConMon.VendorMessageHandlerCollection.Instance.RegisterVendorMessageHandler(DanteRedNetVendor.Implementation.Messaging.MessageHandler.Instance);
#endif

            // Each factory delegate is called once here; the registries receive the produced
            // instances, not the factories.
            WelveZo.Device.DevicesBehaviourSpecifier.Instance.RegisterSpecifier(factories.DevicesBehaviourSpecifierFactory());
            EnvironmentConfigurationSpecifier.Instance.RegisterSpecifier(factories.EnvironmentConfigurationSpecifierFactory());
            GroupingIdsProvider.Instance.RegisterProvider(factories.GroupingIdsProviderFactory());

            // Ownership enforcement starts last, after all specifiers and providers are
            // registered.
            Ownership.ActiveOwnerEnforcer.Instance.Initialise();
        }
    }
}
