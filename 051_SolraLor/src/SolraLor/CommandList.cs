using PRIRORA.SolraLor.Parameters;
using System;
using System.Linq;

namespace SolraLor
{
    /// <summary>
    /// This is a base class for a Controller and/or Monitor whose <see cref="Parameter"/> is known.
    /// </summary>
    internal abstract class CommandList : IMapsToParameter
    {
        #region Properties.Abstract

        /// <summary>
        /// The parameter this Controller or Monitor maps to.
        /// </summary>
        public abstract Parameter Parameter { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Not supported, since Parameter is known.
        /// </summary>
        public ParameterMappingKey MappingKey
        {
            // Always throws; callers must use Parameter for these types.
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The default behavior is that the attaching parameter does not need to know the Controller or Monitor that is passed to it.
        /// </summary>
        public bool BeginAttaching(Parameter attachingParameter)
        {
            return false;
        }

        /// <summary>
        /// The default behavior is that the attaching parameter does not need to know the Controller or Monitor that is passed to it.
        /// </summary>
        public bool EndAttaching(Parameter attachingParameter)
        {
            return false;
        }

        /// <summary>
        /// The default behavior is that the detaching parameter does not need to know the Controller/Monitor about to be detached from it.
        /// </summary>
        public bool BeginDetaching(Parameter detachingParameter)
        {
            return false;
        }

        /// <summary>
        /// The default behavior is that the detaching parameter does not need to know the Controller/Monitor about to be detached from it.
        /// </summary>
        public bool EndDetaching(Parameter detachingParameter)
        {
            return false;
        }

        /// <summary>
        /// The parameter is announcing that it is about to refresh its attachment.
        /// </summary>
        public bool BeginRefreshingAttachment(Parameter refreshingParameter)
        {
            return false;
        }

        /// <summary>
        /// The parameter is announcing that it has refreshed its attachment.
        /// </summary>
        public bool EndRefreshingAttachment(Parameter refreshingParameter)
        {
            return false;
        }

        #endregion
    }
}
