using System;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    /// <summary>
    /// An abstract base class to simplify writing auto-configured logical device classes.
    /// </summary>
    internal abstract class BaseLogicalDevice : IMapsToParameter
    {
        #region Setup/Takedown

        /// <summary>
        /// Initializes the logical device.
        /// </summary>
        protected BaseLogicalDevice()
        {
        }

        #endregion

        #region Implementation of IMapsToParameter

        /// <summary>
        /// Not supported by an auto-configured logical device.
        /// </summary>
        public ParameterMappingKey MappingKey => throw new NotSupportedException();

        /// <summary>
        /// An auto-configured logical device always rejects attach parameter requests.
        /// </summary>
        /// <param name="attachingParameter">The parameter that wishes to attach.</param>
        /// <returns>Always returns <c>false</c></returns>
        public bool BeginAttaching(Parameter attachingParameter) => false;

        /// <summary>
        /// An auto-configured logical device does nothing when a parameter successfully attaches.
        /// </summary>
        /// <param name="attachingParameter">The parameter that has successfully attached.</param>
        /// <returns>Always returns <c>false</c></returns>
        public bool EndAttaching(Parameter attachingParameter) => false;

        /// <summary>
        /// An auto-configured logical device always rejects parameter detach requests.
        /// </summary>
        /// <param name="detachingParameter">The parameter that wishes to detach.</param>
        /// <returns>Always returns <c>false</c></returns>
        public bool BeginDetaching(Parameter detachingParameter) => false;

        /// <summary>
        /// An auto-configured logical device does nothing when a parameter successfully detaches.
        /// </summary>
        /// <param name="detachingParameter">The parameter that has successfully detached.</param>
        /// <returns>Always returns <c>false</c></returns>
        public bool EndDetaching(Parameter detachingParameter) => false;

        /// <summary>
        /// An auto-configured logical device always rejects re-attach parameter requests.
        /// </summary>
        /// <param name="refreshingParameter">The parameter seeking to refresh the attachment.</param>
        /// <returns>Always returns <c>false</c></returns>
        public bool BeginRefreshingAttachment(Parameter refreshingParameter) => false;

        /// <summary>
        /// An auto-configured logical device does nothing when a parameter successfully renews its attachment.
        /// </summary>
        /// <param name="refreshingParameter">The parameter that has successfully refreshed its attachment.</param>
        /// <returns>Returns <c>false</c> to indicate the parameter has no host attach impact.</returns>
        public bool EndRefreshingAttachment(Parameter refreshingParameter) => false;
        #endregion

        #region Fields and Properties

        /// <summary>
        /// Returns the <see cref="Parameter"/> this device instance represents.
        /// </summary>
        public abstract Parameter Parameter { get; }
        #endregion
    }
}
