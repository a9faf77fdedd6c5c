using System.Collections.Generic;

using PRIRORA.TempestDante.NetworkConfig;
using PRIRORA.UtilsLib;


namespace NetworkIOUpdater
{
    /// <summary>
    /// Provides a <see cref="INicsSpecificationProvider"/>, indicating that
    /// this host is to be treated as a stand-alone I/O Harness.
    /// It should be treated like a Console using IPv4 link-local addresses.
    /// </summary>
    sealed class NicsSpecificationProvider : IProvidesNicsSpecification
    {
        #region IOSpecificationProvider Members
        /// <summary>
        /// Returns a <see cref="ConfigurationMode"/> that is to be preferred.
        /// </summary>
        public IEnumerable<ConfigurationMode> ConfigurationModesInPriorityOrder
        {
            get
            {
                // Static addressing is offered ahead of link-local only in development mode. In
                // normal runs link-local is the only mode.
                if (ProcessUtil.IsInDevelopmentMode)
                {
                    yield return ConfigurationMode.StandardConfigFile;
                }

                yield return ConfigurationMode.CmmDefaults;
            }
        }

        /// <summary>
        /// Return null to show the specification is not yet available.
        /// </summary>
        /// <param name="specificationIsReady">Whether there will be a
        /// specification yet.</param>
        NicsSpecification IProvidesNicsSpecification.GetSpecification(out bool specificationIsReady)
        {
            // The specification is never ready, so callers must rely on
            // ConfigurationModesInPriorityOrder instead.
            specificationIsReady = false;
            return null;
        }

        event System.EventHandler IProvidesNicsSpecification.SpecificationBecameReady
        {
            // The event is never raised, because the specification never becomes ready.
            // Subscriptions are ignored.
            add { }
            remove { }
        }
        #endregion
    }
}
