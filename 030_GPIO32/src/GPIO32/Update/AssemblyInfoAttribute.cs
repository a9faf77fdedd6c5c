/*
 * Attribute type whose constructor accepts one string and stores nothing.
 */
using System;

namespace GPIO32.Update
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
