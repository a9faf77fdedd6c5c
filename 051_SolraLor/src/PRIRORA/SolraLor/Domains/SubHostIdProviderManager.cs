using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.SolraLor.Domains
{
    /// <summary>
    /// Managed registered subhost id providers.
    /// </summary>
    public static class SubHostIdProviderManager
    {
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("SubHostIdProviderManager");
        /// <summary>
        /// The dictionary has no lock, so registration and lookup are only safe when they are not
        /// run concurrently.
        /// </summary>
        private static readonly Dictionary<string, SubHostIdProvider> providers = new Dictionary<string, SubHostIdProvider>();

        /// <summary>
        /// Registers a <see cref="SubHostIdProvider"/>.
        /// </summary>
        /// <param name="subHostIdProvider">The subhost id provider to register.</param>
        public static void RegisterProvider(SubHostIdProvider subHostIdProvider)
        {
            // The first provider registered under a name wins; later duplicates are ignored with a
            // warning rather than replacing it.
            if (!providers.ContainsKey(subHostIdProvider.Name))
            {
                providers.Add(subHostIdProvider.Name, subHostIdProvider);
            }
            else
            {
                logger.TraceEvent(TraceEventType.Warning, 0, "SubHostIdProvider by name " + subHostIdProvider.Name + " already exists.");
            }
        }

        /// <summary>
        /// Gets an instance of a <see cref="SubHostIdProvider"/> given a name.
        /// </summary>
        /// <param name="subHostIdProviderName">Name of the subhost id provider.</param>
        /// <returns>The SubHostIdProvider which will provide subhosts.</returns>
        public static SubHostIdProvider GetProvider(string subHostIdProviderName)
        {
            SubHostIdProvider subHostIdProvider;
            if (providers.TryGetValue(subHostIdProviderName, out subHostIdProvider))
            {
                logger.TraceEvent(TraceEventType.Information, 0, "Found SubHostIdProvider by name " + subHostIdProviderName + ".");
                return subHostIdProvider;
            }
            logger.TraceEvent(TraceEventType.Warning, 0, "Unable to find SubHostIdProvider by name " + subHostIdProviderName + ".");
            // An unknown name returns null rather than throwing, so callers must check the result.
            return null;
        }
    }
}
