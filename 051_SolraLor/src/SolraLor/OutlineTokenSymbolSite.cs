/*
 * Base for parameter mappers that take no part in attaching, detaching or refreshing; every such
 * hook returns false, and subclasses supply only the parameter.
 */
using PRIRORA.SolraLor.Parameters;
using System;

namespace SolraLor
{
    internal abstract class OutlineTokenSymbolSite : IMapsToParameter
    {
        #region Implementation of IMapsToParameter

        public abstract Parameter Parameter { get; }

        public ParameterMappingKey MappingKey
        {
            get
            {
                // Any read of the mapping key throws, so code that needs a key can't use this
                // type.
                throw new NotSupportedException();
            }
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

        #endregion
    }
}
