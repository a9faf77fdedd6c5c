// File AssemblyInfo.cs begins.

using System;

namespace Diagnostics
{
    /// <summary>
    ///   Local version of assembly info, defined in Setup.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute( string str )
        {
        }
    }
}
// File AssemblyInfo.cs ends.
