/*
 * Exposes IMeterable components plus a MeteredComponentsUpdated event for listeners to subscribe
 * to.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.TempestDante.IODevice
{
    public interface IProvidesMeteredComponents
    {
        IEnumerable<IMeterable> MeteredComponents { get; }

        event EventHandler MeteredComponentsUpdated;
    }
}
