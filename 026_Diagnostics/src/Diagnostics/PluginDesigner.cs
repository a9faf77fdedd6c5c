namespace Diagnostics
{
    using PRIRORA.Diagnostics.DispatcherWork;

    /// <summary>
    /// Returns a value indicating whether or not the specified <paramref name="profile"/> passes the filter imposed by the implementing method.
    /// </summary>
    /// <param name="profile">
    /// The <see cref="MethodEventArgs"/> x items to filter.
    /// </param>
    /// <returns>
    /// Whether or not the work-item passes the filter.
    /// </returns>
    internal delegate bool MethodEventFilter(MethodEventArgs profile);
}
