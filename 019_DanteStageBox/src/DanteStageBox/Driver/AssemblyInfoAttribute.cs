/*
 * Attribute type applied with a single string argument.
 */
using System;

namespace DanteStageBox.Driver
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { 
            
        }
    }
}
