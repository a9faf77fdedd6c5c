/*
 * Class-only attribute whose constructor takes a string and discards it.
 */
using System;

namespace TalbeVik.Platform
{
    [AttributeUsage(AttributeTargets.Class)]
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        { }
    }
}
