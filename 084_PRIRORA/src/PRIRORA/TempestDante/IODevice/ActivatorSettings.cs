/*
 * An abstract base that implements the domain-schema build interface by always throwing
 * NotSupportedException, so derived classes only report readiness and signal its changes.
 */
using System;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.TempestDante.IODevice
{
    internal abstract class ActivatorSettings : IBuildsDeviceDriversFromDomainSchema
    {
        bool IBuildsDeviceDriversFromDomainSchema.BuildDeviceDriverFromDomainSchema(Host host)
        {
            throw new NotSupportedException();
        }

        public abstract bool IsReady { get; }

        public abstract event EventHandler IsReadyChanged;
    }
}
