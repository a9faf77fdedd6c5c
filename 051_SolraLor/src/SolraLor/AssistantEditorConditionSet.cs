using System;
using System.Linq;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    /// <summary>
    /// Base for parameter attachments that refuse every attach, detach and refresh. Each Begin hook
    /// returns false, which inhibits the operation, and each End hook returns false.
    /// </summary>
    internal abstract class AssistantEditorConditionSet : IMapsToParameter
    {
        public abstract Parameter Parameter { get; }

        /// <summary>
        /// Has no mapping key. Any read throws, so callers must not query it on this type.
        /// </summary>
        public ParameterMappingKey MappingKey => throw new NotSupportedException();

        protected AssistantEditorConditionSet()
        {
        }

        #region IMapsToParameter Implementation

        /// <summary>
        /// Method called before an attribute is attached to a parameter.
        /// </summary>
        /// <returns>Returns false to inhibit attachment to a parameter.</returns>
        public bool BeginAttaching(Parameter attachingParameter) => false;

        /// <summary>
        /// Method called after an attribute is attached to a parameter.
        /// </summary>
        /// <returns>Returns true if the parameter should not count the attachment that has just occurred.</returns>
        public bool EndAttaching(Parameter attachingParameter) => false;

        /// <summary>
        /// Method called before an attribute is detached from a parameter.
        /// </summary>
        /// <returns>Returns false to inhibit detachment from a parameter.</returns>
        public bool BeginDetaching(Parameter detachingParameter) => false;

        /// <summary>
        /// Method called after an attribute is detached from a parameter.
        /// </summary>
        /// <returns>Returns true if the parameter should not count the detachment that has just occurred.</returns>
        public bool EndDetaching(Parameter detachingParameter) => false;

        /// <summary>
        /// Method called before an attributes are refreshed on a parameter.
        /// </summary>
        /// <returns>Returns false to inhibit refreshing on the supporting parameter.</returns>
        public bool BeginRefreshingAttachment(Parameter refreshingParameter) => false;

        /// <summary>
        /// Method called after an attributes are refreshed on a parameter.
        /// </summary>
        /// <returns>Returns true if the parameter should not count the parameter refreshes that has just occurred.</returns>
        public bool EndRefreshingAttachment(Parameter refreshingParameter) => false;

        #endregion
    }
}
