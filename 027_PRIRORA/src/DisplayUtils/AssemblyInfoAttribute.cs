/*
 * Suppresses the assembly's strong-name analysis warning and declares an internal attribute whose
 * string argument is discarded.
 */
using System;
using System.Diagnostics.CodeAnalysis;

[assembly: SuppressMessage("Microsoft.Design", "CA2210:AssembliesShouldHaveValidStrongNames", Justification = "We do not have the code signing cert in our build machine.")]

namespace DisplayUtils
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
