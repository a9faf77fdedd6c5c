namespace PRIRORA.SolraLor.Permissions
{
    /// <summary>
    /// Only Success means the request completed; every other member names a refusal. Success is
    /// declared last, so the default value 0 is AppliesToNotRegistered, not Success.
    /// </summary>
    public enum Result
    {
        /// <summary>
        /// Domain is in hierarchy of someone else.
        /// </summary>
        AppliesToNotRegistered,

        /// <summary>
        /// There is no registered domain to be used as a key in permissions.
        /// </summary>
        DomainNotRegistered,

        /// <summary>
        /// The new exclusive controllers domain for the owner could not be registered since the owner already has an exclusive owner.
        /// </summary>
        ExistingExclusiveOwner,

        /// <summary>
        /// The new domain for the owner could not be registered since the owner already has one.
        /// </summary>
        ExistingOwner,

        /// <summary>
        /// The new controller or monitor domain and permissions for the owner could not be registered since it already exists.
        /// </summary>
        DuplicatePermission,

        /// <summary>
        /// The requested domain and permissions for the owner does not exist.
        /// </summary>
        NoSuchPermission,

        /// <summary>
        /// The request was successful.
        /// </summary>
        Success
    }
}
