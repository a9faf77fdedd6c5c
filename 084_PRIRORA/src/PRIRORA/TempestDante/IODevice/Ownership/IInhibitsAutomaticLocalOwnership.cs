using PRIRORA.SolraLor;
using PRIRORA.WelveZo.Ownership;

namespace PRIRORA.TempestDante.IODevice.Ownership
{
    /// <summary>
    /// Allows an IODevice instance to prevent the automatic assignment of ownership
    /// in response to a remote request for ownership.
    /// </summary>
    /// <remarks>
    /// It may be undesirable for a device to automatically become the owner, even though
    /// the device may be permitted (resource availability) for exclusive ownership.
    /// Some devices may choose to automatically become the owner of resources in response
    /// to a remote ownership request -- indeed this has always been the default behavior -- but
    /// it should be optional.
    /// </remarks>
    public interface IInhibitsAutomaticLocalOwnership
    {
        /// <summary>
        /// Returning true stops this device from automatically taking ownership of the given
        /// address when a remote request asks for the desired state, even when exclusive ownership
        /// would be permitted.
        /// </summary>
        bool InhibitsAutomaticOwnership(Address addressSubjectToOwnership, OwnershipState desiredState);
    }
}
