/*
 * Startup wiring. Init asks the supplied factories object for a NIC specification provider and
 * registers it with the shared NicsSpecificationProvider instance. It then constructs the
 * subscriptions assigner function and initialises the command context. The factories class only
 * carries the provider delegate, so callers choose which implementation is registered.
 */
using System;
using JetBrains.Annotations;
using PRIRORA.TempestDante.NetworkConfig;

namespace PRIRORA.TempestDante.Construction
{
    public static class CoreComponentsInitialiser
    {
        public static void Init([NotNull] CoreComponentsInitialiserFactories factories)
        {
            // The delegate is invoked on every Init call, so each call registers a newly built
            // provider.
            NicsSpecificationProvider.Instance.RegisterProvider(factories.NicsSpecificationProviderFactory());

            new global::TempestDante.DanteSubscriptionsFunction();
            global::TempestDante.CommandContext.Initialise();
        }
    }

    public class CoreComponentsInitialiserFactories
    {
        private readonly Func<IProvidesNicsSpecification> providerFactory;

        public CoreComponentsInitialiserFactories([NotNull] Func<IProvidesNicsSpecification> nicsSpecificationProviderFactory)
        {
            providerFactory = nicsSpecificationProviderFactory;
        }

        public Func<IProvidesNicsSpecification> NicsSpecificationProviderFactory => providerFactory;
    }
}
