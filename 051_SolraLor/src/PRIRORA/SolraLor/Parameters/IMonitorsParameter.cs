namespace PRIRORA.SolraLor.Parameters
{
    using System;

    /// <summary>
    /// Represents a parameter monitor.
    /// </summary>
    /// <typeparam name="TValue">The type of the value the remote control API monitors.</typeparam>
    public interface IMonitorsParameter<TValue> : IMapsToParameter
    {
        /// <summary>
        /// The signatures match the EventHandler pattern, so these can be subscribed directly to a
        /// parameter's events.
        /// </summary>
        void ParameterValueUpdated(object sender, ParameterValueEventArgs<TValue> e);

        void ParameterIsEnabledChanged(object sender, EventArgs e);

        void ParameterIsActiveChanged(object sender, EventArgs e);

        void ParameterIsReadOnlyChanged(object sender, EventArgs e);
    }
}
