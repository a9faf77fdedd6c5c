/*
 * Gives a base for objects that map to a Parameter but take no part in attaching, detaching or
 * refreshing; a derived type has to supply only Parameter.
 */
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Every Begin and End hook returns false without using its argument, and reading MappingKey
    /// always throws NotSupportedException, so this type cannot serve as a mapping key.
    /// </summary>
    internal abstract class ClientSiteActivityQueue : IMapsToParameter
    {
        #region Public properties.

        /// <inheritdoc/>
        public abstract Parameter Parameter { get; }

        /// <inheritdoc/>
        /// <exception cref="System.NotSupportedException">This type doesn't support this operation.</exception>
        public ParameterMappingKey MappingKey => throw new System.NotSupportedException();
        #endregion

        #region Public methods.

        /// <inheritdoc/>
        public bool BeginAttaching(Parameter attachingParameter) => false;

        /// <inheritdoc/>
        public bool EndAttaching(Parameter attachingParameter) => false;

        /// <inheritdoc/>
        public bool BeginDetaching(Parameter detachingParameter) => false;

        /// <inheritdoc/>
        public bool EndDetaching(Parameter detachingParameter) => false;

        /// <inheritdoc/>
        public bool BeginRefreshingAttachment(Parameter refreshingParameter) => false;

        /// <inheritdoc/>
        public bool EndRefreshingAttachment(Parameter refreshingParameter) => false;
        #endregion
    }
}
