/*
 * Supplies NIC settings whose specification is never available; mode priority depends on
 * development mode, and the ready event keeps no handlers.
 */
using System;
using System.Collections.Generic;
using PRIRORA.TempestDante.NetworkConfig;
using PRIRORA.UtilsLib;

namespace NetworkIOController
{
    /// <summary>
    ///     Network interface settings for a Network I/O Controller device.
    /// </summary>
    internal sealed class DialogSettings : IProvidesNicsSpecification
    {
        public DialogSettings()
        {
        }

        public IEnumerable<ConfigurationMode> ConfigurationModesInPriorityOrder
        {
            get
            {
                // In development mode Development is yielded first, so it outranks Normal;
                // otherwise Normal is the only mode.
                if (ProcessUtil.IsInDevelopmentMode)
                {
                    yield return ConfigurationMode.Development;
                }
                yield return ConfigurationMode.Normal;
            }
        }

        public NicsSpecification GetSpecification(out bool isReady)
        {
            // Callers always get null with isReady false.
            isReady = false;
            return null;
        }

        event EventHandler IProvidesNicsSpecification.SpecificationBecameReady
        {
            // Handlers are discarded, so subscribers are never called.
            add { }
            remove { }
        }
    }
}
