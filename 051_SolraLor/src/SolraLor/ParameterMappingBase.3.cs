/*
 * Gives parameter mappings a base where only the mapped Parameter is left to subclasses. Every
 * attach, detach and refresh hook declines by returning false, and the mapping key is not
 * supported.
 */
using System;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    internal abstract class ParameterMappingBase : IMapsToParameter
    {
        /// <summary>
        /// Gets the <see cref="Parameter"/> instance that is being
        /// controlled by this object.
        /// </summary>
        public abstract Parameter Parameter { get; }

        public ParameterMappingKey MappingKey
        {
            // Any read of MappingKey throws NotSupportedException.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// This hook and each of the five after it returns false without using its parameter.
        /// </summary>
        public bool BeginAttaching(Parameter attachingParameter)
        {
            return false;
        }

        public bool EndAttaching(Parameter attachingParameter)
        {
            return false;
        }

        public bool BeginDetaching(Parameter detachingParameter)
        {
            return false;
        }

        public bool EndDetaching(Parameter detachingParameter)
        {
            return false;
        }

        public bool BeginRefreshingAttachment(Parameter refreshingParameter)
        {
            return false;
        }

        public bool EndRefreshingAttachment(Parameter refreshingParameter)
        {
            return false;
        }
    }
}
