/*
 * Supplies the NIC specification for core-component initialisation. GetSpecification returns null
 * and sets report to false. SpecificationBecameReady ignores added and removed handlers, so
 * subscribers are never stored.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;
using PRIRORA.TempestDante.NetworkConfig;

namespace NetworkIOUpdater {
    sealed class NodeResolver : IProvidesNicsSpecification
    {
        public IEnumerable<ConfigurationMode> ConfigurationModesInPriorityOrder
        {
            get
            {
                // In development mode, Myself is yielded ahead of Dante. Otherwise Dante is the
                // only mode.
                if (ProcessUtil.IsInDevelopmentMode)
                {
                    yield return ConfigurationMode.Myself;
                }
                yield return ConfigurationMode.Dante;
            }
        }
        NicsSpecification IProvidesNicsSpecification.GetSpecification(out bool report)
        {
            report = false;
            return null;
        }
        event System.EventHandler IProvidesNicsSpecification.SpecificationBecameReady
        {
            add { }
            remove { }
        }

    }
}
