using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo
{
    /// <summary>
    /// Attribute to record a set of ints that applies to a given field
    /// </summary>
    /// <remarks>
    /// This Attribute is intended to be applied to elements in <see cref="ParameterId"/>
    /// to specify the set of all valid values for a parameter.
    /// </remarks>
    public class IntegerSetAttribute : Attribute
    {
        /// <summary>
        /// Holds the caller's array; the getter hands out copies so callers can't alter the
        /// attribute's set.
        /// </summary>
        private readonly int[] m_ints;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ints">The set of all ints applicable to this field.
        /// This property is required.</param>
        public IntegerSetAttribute(params int[] ints)
        {
            // params gives an empty array for no arguments, so this only fails on an explicit
            // null.
            PriroraAssert.Assert(ints != null);
            m_ints = ints;
        }

        /// <summary>
        /// The set of all ints to which this attribute applies.
        /// </summary>
        public int[] Ints { get { return (int[]) m_ints.Clone(); } }

        /// <summary>
        /// The default value of this int, if any. Optional.
        /// </summary>
        public virtual int? DefaultInt { get { return null; } }
    }
}
