/*
 * Suppresses the assembly's CLS-compliance analysis warning and defines an attribute whose
 * constructor discards its string argument.
 */
using System;
using System.Diagnostics.CodeAnalysis;

[assembly: SuppressMessage( "Microsoft.Design",
    "CA1014:MarkAssembliesWithClsCompliant" )]

namespace DanteUpdateServer.Assigner
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute( string str ) { }
    }
}
