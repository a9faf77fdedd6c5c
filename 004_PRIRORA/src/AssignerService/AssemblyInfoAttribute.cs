/*
 * Sets the assembly title and declares an attribute whose constructor ignores its string argument.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System;

[assembly: AssemblyTitle("AssignerService")]

namespace AssignerService
{
    class AssemblyInfoAttribute : Attribute {

        public AssemblyInfoAttribute(string str) {
        }
 
    }
}
