/*
 * Holds one lazily created shared instance that forwards licence checks to a single registered
 * provider and re-raises that provider's change events as its own. Until RegisterProvider runs,
 * every feature reports unlicensed, and registering raises the change event once so that listeners
 * query again.
 */
namespace PRIRORA.SolraLor
{
    using System;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;

    public class LicensedFeaturesProvider : IProvidesLicensedFeatures
    {
        private LicensedFeaturesProvider()
        {
        }

        private static readonly Lazy<LicensedFeaturesProvider> instance =
            new Lazy<LicensedFeaturesProvider>(() => new LicensedFeaturesProvider());

        public static LicensedFeaturesProvider Instance => instance.Value;

        public bool IsProviderRegistered => registeredProvider != null;

        public void RegisterProvider(IProvidesLicensedFeatures provider)
        {
            // Both assertions require that registration happens once and with a non-null provider.
            PriroraAssert.Assert(registeredProvider == null, "Provider already set.");
            PriroraAssert.Assert(provider != null, "Provider to register is null.");
            registeredProvider = provider;
            registeredProvider.LicensedFeaturesChanged += OnProviderLicensedFeaturesChanged;
            RaiseLicensedFeaturesChanged();
        }

        private void OnProviderLicensedFeaturesChanged(object sender, EventArgs e)
        {
            RaiseLicensedFeaturesChanged();
        }

        private IProvidesLicensedFeatures registeredProvider;

        public bool IsFeatureLicensed(NetworkTypes.LicenceManagerArgs.LicenceFeatures.LicensedFeature feature)
        {
            // With no provider registered, the null-conditional call yields null and the ??
            // operator turns it into false.
            return registeredProvider?.IsFeatureLicensed(feature) ?? false;
        }

        public event EventHandler LicensedFeaturesChanged;

        private void RaiseLicensedFeaturesChanged()
        {
            LicensedFeaturesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
