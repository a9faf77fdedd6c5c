using System.Collections.Generic;
using IODevice.Parameter;
using TempestDante.IODevice.Ownership;

namespace TempestDante.IODevice
{
    /// <summary>
    /// Base class for ownership contexts that only report whether the local host is the owner. The
    /// other three IOwnershipContext members are implemented explicitly and throw
    /// NotSupportedException, so callers holding a Pane through that interface may use only
    /// LocalHostIsOwner.
    /// </summary>
    internal abstract class Pane
        : IOwnershipContext
    {
        public abstract bool LocalHostIsOwner { get; }

        IEnumerable<SolraLor.Domains.Domain> IOwnershipContext.SubjectDomains
        {
            get { throw new System.NotSupportedException(); }
        }

        TempestDante.IODevice.Ownership.Control.LocalOwnershipStateDeviceParameter
            IOwnershipContext.LocalOwnershipStateParameter
        {
            get { throw new System.NotSupportedException(); }
        }

        IEnumerable<DeviceParameter> IOwnershipContext.ParametersSubjectToOwnership
        {
            get { throw new System.NotSupportedException(); }
        }
    }
}
