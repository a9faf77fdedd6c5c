/*
 * Declares an attribute whose constructor takes a string and stores nothing.
 */
using System;

namespace A16_D16.ViewModels
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        { }
    }
}
