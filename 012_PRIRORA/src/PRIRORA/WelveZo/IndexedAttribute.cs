using System;

namespace PRIRORA.WelveZo
{
    /// <summary>
    /// An Attribute that can be applied to enum constants to indicate they are indexed.
    /// </summary>
    public class IndexedAttribute : Attribute
    {
        /// <summary>
        /// Readonly, set once in the constructor.
        /// </summary>
        private readonly bool m_isIndexed;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="isIndexed">Set to true for <see cref="ParameterId"/>s
        /// that are indexed. This property defaults to true, so calling new
        /// <see cref="IndexedAttribute"/>() will set the property to true.
        /// </param>
        public IndexedAttribute(bool isIndexed = true)
        {
            m_isIndexed = isIndexed;
        }

        /// <summary>
        /// True by default, so only [Indexed(false)] yields false.
        /// </summary>
        public bool IsIndexed { get { return m_isIndexed; } }
    }
}
