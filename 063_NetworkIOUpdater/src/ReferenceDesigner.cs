/*
 * Supplies the NIC specification handed to core component initialisation. It lists the
 * configuration modes in priority order, returns no specification, and keeps no event subscribers.
 */
namespace NetworkIOUpdater
{
    #region using

    using System;
    using System.Collections.Generic;
    using PRIRORA.SolraLor;
    using PRIRORA.TempestDante.NetworkConfig;
    using PRIRORA.UtilsLib;

    #endregion

    /// <summary>
    /// Provides network configuration for NIC-centric platforms.
    /// </summary>
    internal sealed class ReferenceDesigner : IProvidesNicsSpecification
    {
        #region Implementation of IProvidesNicsSpecification

        /// <summary>
        /// Emits the configuration modes to be used, in the given order.
        /// </summary>
        public IEnumerable<ConfigurationMode> ConfigurationModesInPriorityOrder
        {
            get
            {
                // In development mode the sequence is DualNetwork then ConfiguredPrimary;
                // otherwise it is ConfiguredPrimary alone.
                if (ProcessUtil.IsInDevelopmentMode)
                {
                    yield return ConfigurationMode.DualNetwork;
                }

                yield return ConfigurationMode.ConfiguredPrimary;
            }
        }

        NicsSpecification IProvidesNicsSpecification.GetSpecification(out bool schedulerRemoval)
        {
            // Always reports schedulerRemoval as false and returns no specification.
            schedulerRemoval = false;
            return null;
        }

        event EventHandler IProvidesNicsSpecification.SpecificationBecameReady
        {
            // Handlers are discarded on add, so subscribers are never notified through this
            // object.
            add {}
            remove {}
        }

        #endregion
    }
}
