namespace PRIRORA.WelveZo
{
    /// <summary>
    /// Provides a method for directly setting a state value to a remote component.
    /// </summary>
    public interface ISetsComponentStates
    {
        /// <summary>
        /// Directly set a state to a remote component. Returns true on success, false for failure.
        /// </summary>
        /// <param name="component">target component to set state to</param>
        /// <param name="state">the state to set</param>
        bool SetComponentState(RemoteComponent component, object state);
    }
}
