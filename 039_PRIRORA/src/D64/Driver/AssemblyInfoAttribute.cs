/*
 * Declares an attribute that takes a string and stores nothing.
 */
using System;

namespace D64.Driver
{
    class AssemblyInfoAttribute: Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
