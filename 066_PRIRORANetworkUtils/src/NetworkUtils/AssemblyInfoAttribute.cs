/*
 * Attribute whose constructor takes a string but keeps nothing from it.
 */
using System;

namespace NetworkUtils
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {

        }
    }
}
