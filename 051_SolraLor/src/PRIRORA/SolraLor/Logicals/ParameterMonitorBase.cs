using System;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.SolraLor.Logicals
{
    /// <summary>
    /// Implementation of the Monitor part of IMapsToParameter
    /// </summary>
    internal abstract class ParameterMonitorBase : IMapsToParameter
    {
        /// <summary>
        /// The AttachedParameter of this Monitor. This will
        /// be probed periodically by the controller that 
        /// owns this monitor.
        /// </summary>
        public abstract Parameter Parameter { get; }

        protected ParameterMonitorBase() { }

        /// <summary>
        /// Called by the owning controller when this monitor should attach to a new parameter
        /// </summary>
        public bool BeginAttaching(Parameter attachingParameter) { return false; }

        /// <summary>
        /// Called by the owning controller when this monitor should complete attaching to a new parameter
        /// </summary>
        public bool EndAttaching(Parameter attachingParameter) { return false; }

        /// <summary>
        /// Called by the owning controller when this monitor should detach from its attached parameter
        /// </summary>
        public bool BeginDetaching(Parameter detachingParameter) { return false; }

        /// <summary>
        /// Called by the owning controller when this monitor should complete detaching from its attached parameter
        /// </summary>
        public bool EndDetaching(Parameter detachingParameter) { return false; }

        /// <summary>
        /// Called by the owning controller when this monitor's parameter mapping needs to be refreshed.
        /// This monitor should initiate whatever actions are required to refresh its parameter mapping,
        /// and subscribe to be notified when the refresh is complete.
        /// </summary>
        /// <param name="refreshingParameter">Which Parameter to refresh</param>
        public bool BeginRefreshingAttachment(Parameter refreshingParameter) { return false; }

        /// <summary>
        /// Called by the owning controller when this monitor's parameter mapping 
        /// has been refreshed, and this monitor should complete whatever actions are
        /// required to complete the parameter refresh process.
        /// </summary>
        /// <param name="refreshingParameter">Which Parameter has been refreshed</param>
        public bool EndRefreshingAttachment(Parameter refreshingParameter) { return false; }

        /// <summary>
        /// Monitors expose no mapping key; reading this always throws NotSupportedException.
        /// </summary>
        public ParameterMappingKey MappingKey
        {
            get { throw new NotSupportedException(); }
        }
    }
}
