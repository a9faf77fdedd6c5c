/*
 * Defines an attribute whose constructor takes one string and ignores it.
 */
using System;

namespace A16_D16.Update
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
