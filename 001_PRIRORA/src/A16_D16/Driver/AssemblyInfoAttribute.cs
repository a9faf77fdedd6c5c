/*
 * Attribute whose single string constructor argument is discarded, not stored.
 */
using System;

namespace A16_D16.Driver
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) {}
    }
}
