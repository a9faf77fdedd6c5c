namespace Diagnostics
{
    /// <summary>
    /// Predicate over a dispatcher operation profile.
    /// </summary>
    internal delegate bool DispatcherOperationFilter(DispatcherOperationInfo profile);
}
