using System;

namespace PRIRORA.WelveZo
{
    /// <summary>
    /// Defines a requirement for one parameter to be set in advance of another.
    /// May occur multiple times in one parameter's attributes.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        /// <summary>
        /// Points at the parameter that must be set first; Dependencies reads every instance on an
        /// enum entry to order parameters.
        /// </summary>
        private readonly ParameterId m_parameterId;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parameterId">The <see cref="ParameterId"/> on which the decorated parameter depends.</param>
        public DependencyAttribute(ParameterId parameterId)
        {
            m_parameterId = parameterId;
        }

        /// <summary>
        /// The <see cref="ParameterId"/> on which the decorated parameter depends.
        /// </summary>
        public ParameterId ParameterId { get { return m_parameterId; } }
    }
}
