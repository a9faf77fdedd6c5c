/*
 * Attribute that accepts a string argument and discards it, storing nothing.
 */
using System;

namespace WelveZo.Implementation
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
