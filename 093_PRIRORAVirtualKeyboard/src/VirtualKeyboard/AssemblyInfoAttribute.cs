/*
 * Declares an internal attribute whose constructor takes one string and stores nothing.
 */
using System;

namespace VirtualKeyboard
{
    internal class AssemblyInfoAttribute : Attribute
    {
        #region Constructors (1) 

        public AssemblyInfoAttribute(string str)
        { }

        #endregion Constructors 
    }
}
