/*
 * Disposable builder contract whose single method yields a sequence of IxsaRioParameter objects.
 */
using PRIRORA.TempestDante.IODevice.Control;
using System;
using System.Collections.Generic;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public interface IBuildsIxsaRioParameters : IDisposable
    {
        IEnumerable<IxsaRioParameter> BuildIxsaRioParameters();
    }
}
