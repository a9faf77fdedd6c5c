using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor {
    /// <summary>
    /// Registry holding the format labellers provider.
    /// </summary>
    public class FormatLabellersProviderRegistry : IProvidesFormatLabellers {
        /// <summary>
        /// The m_instance.
        /// </summary>
        private static readonly Lazy<FormatLabellersProviderRegistry> m_instance
            = new Lazy<FormatLabellersProviderRegistry>(() => { return new FormatLabellersProviderRegistry(); });

        /// <summary>
        /// Gets the instance of the singleton.
        /// </summary>
        /// <value>The instance.</value>
        public static FormatLabellersProviderRegistry Instance {
            get {
                return m_instance.Value;
            }
        }

        /// <summary>
        /// The m_io format labellers provider.
        /// </summary>
        private IProvidesFormatLabellers m_ioFormatLabellersProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormatLabellersProviderRegistry"/> class.
        /// </summary>
        private FormatLabellersProviderRegistry() {
        }

        /// <summary>
        /// Registers the provider.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public void RegisterProvider(IProvidesFormatLabellers provider) {
            // Only one provider may be registered for the life of the process.
            PriroraAssert.Assert(m_ioFormatLabellersProvider == null, "Provider already set.");
            m_ioFormatLabellersProvider = provider;
        }

        /// <summary>
        /// Gets the labeller for format.
        /// </summary>
        /// <param name="formatId">The format id.</param>
        /// <returns>The resulting <see cref="ILabelsFormat"/>.</returns>
        public ILabelsFormat GetLabellerForFormat(FormatId formatId) {
            // Until a provider is registered, every format gets a null labeller.
            return m_ioFormatLabellersProvider == null ? null : m_ioFormatLabellersProvider.GetLabellerForFormat(formatId);
        }
    }
}
