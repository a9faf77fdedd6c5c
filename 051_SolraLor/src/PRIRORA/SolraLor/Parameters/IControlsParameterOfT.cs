namespace PRIRORA.SolraLor.Parameters
{
    using SolraLor.Parameters;

    /// <summary>
    /// Provides access to the mechanism that supports changing the parameter.
    /// </summary>
    public interface IControlsParameter<TValue> : IMonitorsParameter<TValue>, IMapsToParameter, IControlsParameter
    {
        /// <summary>
        /// The delegate to call when the parameter needs to be changed.
        /// </summary>
        Parameter<TValue>.RequestSetValue RequestSetValue { get; }

        /// <summary>
        /// Sets the delegate to call when the parameter needs to change.
        /// </summary>
        /// <remarks>
        /// Cannot be null, passing null is a no op.
        /// </remarks>
        /// <param name="requestSetValue">The request set to change the parameter.</param>
        void SetRequestSetValueDelegate(Parameter<TValue>.RequestSetValue requestSetValue);
    }
}
