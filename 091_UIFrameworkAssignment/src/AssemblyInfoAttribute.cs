/*
 * Declares an internal attribute that accepts a string argument and keeps nothing.
 */
using System;

namespace UIFramework.Assignment
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
