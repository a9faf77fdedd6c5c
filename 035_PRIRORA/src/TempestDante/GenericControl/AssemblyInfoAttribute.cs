/*
 * Defines an internal custom attribute whose constructor takes one string.
 */
using System;

namespace TempestDante.GenericControl
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
            
        }
    }
}
