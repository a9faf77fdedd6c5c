/*
 * Gives parameter mappers a base in which only Parameter is left to subclasses. Every attach,
 * detach and refresh step returns false without doing anything, and MappingKey throws
 * NotSupportedException.
 */
using System;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    /// <summary>
    /// Provides a singular interface for handling the attachment/detachment of parameters,
    ///  controllers, and monitors
    /// </summary>
    internal abstract class ParameterMapperBase : IMapsToParameter
    {
        public abstract Parameter Parameter { get; }

        protected ParameterMapperBase() { }

        public ParameterMappingKey MappingKey
        {
            // Reading the key always fails, so callers cannot use it on mappers built from this
            // base.
            get { throw new NotSupportedException(); }
        }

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
