using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.TempestDante.IODevice.Ownership
{
    /// <summary>
    /// Represents an IODevice that is considered Ownable.
    /// </summary>
    /// <remarks>
    /// To be Ownable, the IODevice should have an OwnershipContext provider.
    /// The OwnershipContext is the only aspect of an IODevice that determines whether or
    /// not the Owner and Local Owner should be manipulated.
    /// </remarks>
    public interface IOwnable
    {
        /// <summary>
        /// Gets the IOwnershipContext, which may be Empty.
        /// </summary>
        /// <remarks>
        /// Never returns null.
        /// </remarks>
        IOwnershipContext OwnershipContext { get; }
    }
}
