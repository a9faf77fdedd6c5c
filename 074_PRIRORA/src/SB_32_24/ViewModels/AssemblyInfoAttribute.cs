/*
 * An internal attribute whose constructor takes a string but keeps nothing.
 */
using System;

namespace SB_32_24.ViewModels
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
