using System;
using PRIRORA.UtilsLib;
using LicenceFeatures = PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;

namespace PRIRORA.SolraLor {
    /// <summary>
    /// Licensed features provider registry.
    /// </summary>
    public class LicensedFeaturesProviderRegistry : IProvidesLicensedFeatures {
        /// <summary>
        /// The m_instance.
        /// </summary>
        private static readonly Lazy<LicensedFeaturesProviderRegistry> m_instance
            = new Lazy<LicensedFeaturesProviderRegistry>(() => { return new LicensedFeaturesProviderRegistry(); });

        /// <summary>
        /// Gets the instance of the singleton.
        /// </summary>
        /// <value>The instance.</value>
        public static LicensedFeaturesProviderRegistry Instance {
            get {
                return m_instance.Value;
            }
        }

        /// <summary>
        /// The m_licensed features provider.
        /// </summary>
        private IProvidesLicensedFeatures m_licencedFeaturesProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="LicensedFeaturesProviderRegistry"/> class.
        /// </summary>
        private LicensedFeaturesProviderRegistry() {
        }

        /// <summary>
        /// Gets a value indicating whether the provider is registered.
        /// </summary>
        /// <value>The IsProviderRegistered.</value>
        public bool IsProviderRegistered {
            get {
                return m_licencedFeaturesProvider != null;
            }
        }

        /// <summary>
        /// Registers the provider.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public void RegisterProvider(IProvidesLicensedFeatures provider) {
            // One provider only, and it must be non-null, because the subscription below would
            // throw.
            PriroraAssert.Assert(m_licencedFeaturesProvider == null, "Provider already set.");
            PriroraAssert.Assert(provider != null, "Provider to register is null.");
            m_licencedFeaturesProvider = provider;
            // Subscribe before raising, so listeners get the current state now and every later
            // change forwarded.
            m_licencedFeaturesProvider.LicensedFeaturesChanged += this.HandleLicensedFeaturesChanged;
            this.OnLicensedFeaturesChanged();
        }

        /// <summary>
        /// Raises the licensed features changed event.
        /// </summary>
        private void HandleLicensedFeaturesChanged(object sender, EventArgs e) {
            this.OnLicensedFeaturesChanged();
        }

        /// <summary>
        /// Determines whether a feature is licensed.
        /// </summary>
        /// <param name="feature">The feature.</param>
        /// <returns>The resulting <see cref="bool"/>.</returns>
        public bool IsFeatureLicensed(LicenceFeatures.LicensedFeature feature) {
            // With no provider, every feature reads as unlicensed.
            return m_licencedFeaturesProvider == null ? false : m_licencedFeaturesProvider.IsFeatureLicensed(feature);
        }

        /// <summary>
        /// Event that is raised when licensed features have changed.
        /// </summary>
        public event EventHandler LicensedFeaturesChanged;

        /// <summary>
        /// Raises the licensed features changed event.
        /// </summary>
        private void OnLicensedFeaturesChanged() {
            // The null-conditional invoke means raising with no subscribers does nothing.
            LicensedFeaturesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
