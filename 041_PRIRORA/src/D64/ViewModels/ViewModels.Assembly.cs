/*
 * Declares an attribute that accepts a string but stores nothing.
 */
using System;

namespace D64.ViewModels
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
