namespace PRIRORA.TempestDante.IODevice.Ownership
{
    /// <summary>
    ///     Enforces the ownership context settings based on the current ownership state of the ownership context.
    /// </summary>
    /// <remarks>
    ///     This class makes sure that, for all the parameters subject to ownership state, that
    ///     <see cref="P:PRIRORA.IODevice.Parameter.DeviceParameter.IsReadOnly" /> will be <c>TRUE</c> if
    ///     <see cref="P:PRIRORA.TempestDante.IODevice.Ownership.OwnershipContext`1.LocalHostIsOwner" /> is <c>FALSE</c>,
    ///     and <c>FALSE</c> otherwise.
    /// </remarks>
    /// <typeparam name="TParameterId">The enum type of the subject parameters.</typeparam>
    public sealed class LocalOwnershipEnforcer<TParameterId> : LocalOwnershipEnforcer
        where TParameterId : struct
    {
        /// <summary>
        ///     Constructs a new ownership context enforcer from the specified ownership context object.
        /// </summary>
        /// <param name="ownershipContext">The ownership context.</param>
        public LocalOwnershipEnforcer(OwnershipContext<TParameterId> ownershipContext)
            : base(ownershipContext)
        {
        }
    }
}
