/*
 * An attribute whose constructor ignores its string argument.
 */
using System;

namespace TempestDante.Metering
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
