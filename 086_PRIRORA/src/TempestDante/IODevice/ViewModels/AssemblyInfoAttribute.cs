/*
 * Declares an attribute taking one string, which the constructor ignores.
 */
using System;

namespace TempestDante.IODevice.ViewModels
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
