/*
 * Declares an assembly attribute that takes one string and ignores it.
 */
using System;

namespace SerialFramework
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
