/*
 * Declares an attribute that takes a string and stores nothing.
 */
using System;
using System.ComponentModel.Composition;

namespace DanteStageBox.Assigner
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
