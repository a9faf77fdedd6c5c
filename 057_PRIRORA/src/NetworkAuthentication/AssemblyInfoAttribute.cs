/*
 * Declares an attribute that takes one string argument, which the constructor ignores.
 */
using System;

namespace NetworkAuthentication
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
