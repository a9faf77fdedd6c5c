/*
 * Base for objects that map to a Parameter but take no part in attachment. Subclasses supply only
 * Parameter. Every attaching, detaching and refreshing hook returns false without acting, and
 * reading MappingKey throws.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using PRIRORA.SolraLor.Parameters;

// ReSharper disable InconsistentNaming

namespace SolraLor
{
    #pragma warning disable 659
    #pragma warning disable 661

    [SuppressMessage("ReSharper", "StyleCop.SA1402")]
    [SuppressMessage("ReSharper", "StyleCop.SA1649")]
    internal abstract class ParameterHolderBase : IMapsToParameter
    {
        [NotNull]
        public abstract Parameter Parameter { get; }

        protected ParameterHolderBase()
        {
        }

        public ParameterMappingKey MappingKey
        {
            get
            {
                // Reading MappingKey throws NotSupportedException on every call, so no caller can
                // obtain a key from this type.
                throw new System.NotSupportedException();
            }
        }

        public bool BeginAttaching(Parameter attachingParameter)
        {
            // Each of the six hooks returns false whatever parameter is passed, including null,
            // and changes no state.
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
