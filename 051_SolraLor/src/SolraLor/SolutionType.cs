/*
 * Base for parameter mappers that supply only a Parameter: every attach, detach and refresh hook
 * declines by returning false, and MappingKey is not supported.
 */
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    abstract class SolutionType : IMapsToParameter
    {
        public abstract Parameter Parameter { get; }

    /// <inheritdoc/>
    public ParameterMappingKey MappingKey
        {
            get
            {
                // Reading MappingKey always throws, so callers must not ask a SolutionType for its
                // key.
                throw new System.NotSupportedException();
            }
        }

        /// <inheritdoc/>
        public bool BeginAttaching(Parameter attachingParameter)
        {
            // Returning false from each Begin and End hook declines that step. Subclasses cannot
            // override these hooks because they are not virtual.
            return false;
        }

        /// <inheritdoc/>
        public bool EndAttaching(Parameter attachingParameter)
        {
            return false;
        }

        /// <inheritdoc/>
        public bool BeginDetaching(Parameter detachingParameter)
        {
            return false;
        }

        /// <inheritdoc/>
        public bool EndDetaching(Parameter detachingParameter)
        {
            return false;
        }

        /// <inheritdoc/>
        public bool BeginRefreshingAttachment(Parameter refreshingParameter)
        {
            return false;
        }

        /// <inheritdoc/>
        public bool EndRefreshingAttachment(Parameter refreshingParameter)
        {
            return false;
        }
    }
}
