/*
 * Declares an attribute whose string constructor argument is discarded.
 */
using System;

namespace DanteUpdateClient
{

    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }

}
