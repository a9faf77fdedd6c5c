/*
 * Source of a NIC specification, read together with a readiness flag; an event signals when it
 * becomes ready.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.TempestDante.NetworkConfig
{
    public interface IProvidesNicsSpecification
    {
        NicsSpecification GetSpecification(out bool isReady);
        event EventHandler SpecificationBecameReady;
        IEnumerable<ConfigurationMode> ConfigurationModesInPriorityOrder { get; }
    }
}
