namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Provides timing information about transactions made by a DeviceParameter implementer.
    /// </summary>
    public interface IConMonValueManager
    {
        /// <summary>
        /// Retrieves the latest state received.
        /// </summary>
        bool GetLastReceivedState<T>(out T result);

        /// <summary>
        /// The thread ID of the most recent thread to request a set of the parameter. Null if no set requests have been made.
        /// </summary>
        int? LastRequestThreadId { get; }

        /// <summary>
        /// The thread ID of the thread used in making an update. The thread that eventually fills the field with data,
        /// which might result from a loopback (asynchronous to the requesting thread), or from query (synchronously to the requesting thread).
        /// </summary>
        int? ReceivedStateDependencyThreadId { get; }

        /// <summary>
        /// Attempts to filter a received state.
        /// </summary>
        /// <returns>True if the state should be applied. False if it should not be applied.</returns>
        bool ShouldApplyReceivedState(object state);

        /// <summary>
        /// Issues a set request for a given state.
        /// </summary>
        /// <param name="checkLastStateTime">If true, the state will only be set if the time elapsed since the last received state is greater than the value suggested by the driver.</param>
        /// <param name="pushOutState">If true, the state will be directly dispatched without refreshing state with the loopback. If false, the loopback handler will dispatch the state, after it is refreshed by the device.</param>
        bool RequestSetState(object state, bool checkLastStateTime, bool pushOutState);
    }
}
