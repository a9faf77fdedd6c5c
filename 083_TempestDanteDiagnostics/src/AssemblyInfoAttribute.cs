/*
 * Declares an attribute that takes a string argument and stores nothing.
 */
using System;

namespace TempestDante.Diagnostics
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
            
        }
    }
}
