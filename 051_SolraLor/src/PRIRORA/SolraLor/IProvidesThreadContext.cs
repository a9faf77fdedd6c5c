namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Provides <see cref="NetManager"/> thread context information.
    /// </summary>
    public interface IProvidesThreadContext
    {
        /// <summary>
        /// True of the current thread is the one performing snapshot recall, otherwise false.
        /// </summary>
        bool IsOnSnapshotRecallThread { get; }

        /// <summary>
        /// True if the current thread is the one performing project loading, otherwise false.
        /// </summary>
        bool IsOnProjectLoadingThread { get; }

        #region Routing
        /// <summary>
        /// True if the current thread is the one performing route making, otherwise false.
        /// </summary>
        bool IsOnRouteMakingThread { get; }
        #endregion
    }
}
