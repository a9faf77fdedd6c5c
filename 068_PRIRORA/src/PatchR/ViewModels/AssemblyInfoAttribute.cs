/*
 * Declares an internal attribute type whose constructor takes one string argument.
 */
using System;

namespace PatchR.ViewModels
{
    using System;

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
