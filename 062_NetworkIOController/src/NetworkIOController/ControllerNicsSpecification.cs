/*
 * Network-interface specification for the controller that lists the configuration modes in
 * priority order and supplies no specification of its own.
 */
using PRIRORA.TempestDante.NetworkConfig;
using System.Collections.Generic;

namespace NetworkIOController
{
    sealed class ControllerNicsSpecification : IProvidesNicsSpecification
    {
        public IEnumerable<ConfigurationMode> ConfigurationModesInPriorityOrder
        {
            get
            {
                // Because this is an iterator, the development-mode check runs on every
                // enumeration. In development mode it yields CmmDefaults and then
                // StandardConfigFile; otherwise it yields only StandardConfigFile.
                if (PRIRORA.UtilsLib.ProcessUtil.IsInDevelopmentMode)
                {
                    yield return ConfigurationMode.CmmDefaults;
                }

                yield return ConfigurationMode.StandardConfigFile;
            }
        }

        public NicsSpecification GetSpecification(out bool isReady)
        {
            // Every call returns null and reports not ready.
            isReady = false;
            return null;
        }

        #region IProvidesNicsSpecification Members

#pragma warning disable 67
        // This component is non-observable.
        event System.EventHandler IProvidesNicsSpecification.SpecificationBecameReady
        {
            // Added handlers are discarded, so SpecificationBecameReady never raises anything.
            add { }
            remove { }
        }
#pragma warning restore 67

        #endregion
    }
}
