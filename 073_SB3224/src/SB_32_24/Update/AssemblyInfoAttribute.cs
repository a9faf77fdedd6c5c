/*
 * Defines an attribute whose constructor accepts one string and stores nothing.
 */
using System;

namespace SB_32_24.Update
{
    class AssemblyInfoAttribute : Attribute
    {
        #region Constructors

        public AssemblyInfoAttribute(string str)
        {
        }

        #endregion
    }
}
