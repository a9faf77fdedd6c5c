namespace Diagnostics
{
    /// <summary>
    /// Predicate over a dispatcher operation profile.
    /// </summary>
    internal delegate bool RegistryHelper(DispatcherOperationInfo profile);
}
