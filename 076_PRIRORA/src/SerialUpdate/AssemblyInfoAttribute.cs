/*
 * An attribute that takes a string argument and discards it, storing nothing.
 */
using System;

namespace SerialUpdate
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
