/*
 * Attribute whose constructor accepts a string and keeps nothing from it.
 */
using System;

namespace A32.Update
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {

        }
    }
}
