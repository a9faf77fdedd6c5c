/*
 * Declares an assembly-level attribute whose constructor takes a string and keeps nothing, and
 * applies it to this assembly.
 */
using System;
using IODevice.ClientControl;

[assembly: AssemblyInfo("ClientControl")]

namespace IODevice.ClientControl
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
