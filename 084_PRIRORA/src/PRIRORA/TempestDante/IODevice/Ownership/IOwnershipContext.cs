using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using System.Collections.Generic;

namespace PRIRORA.TempestDante.IODevice.Ownership
{
    /// <summary>
    /// Describes required logic to support ownership.
    /// </summary>
    public interface IOwnershipContext
    {
        /// <summary>
        /// True when the local host currently holds ownership.
        /// </summary>
        bool LocalHostIsOwner { get; }

        /// <summary>
        /// Gets the <see cref="Domain"/> objects to query.
        /// </summary>
        IEnumerable<Domain> SubjectDomains { get; }

        /// <summary>
        /// Parameter that holds the local ownership state; together with LocalHostIsOwner it
        /// decides whether owned parameters may be set locally.
        /// </summary>
        LocalOwnershipStateDeviceParameter LocalOwnershipStateParameter { get; }

        /// <summary>
        /// A collection of <see cref="DeviceParameter"/> objects that are ownable.
        /// Possibly set or read by the Owner (their owned).
        /// </summary>
        IEnumerable<DeviceParameter> ParametersSubjectToOwnership { get; }
    }
}
