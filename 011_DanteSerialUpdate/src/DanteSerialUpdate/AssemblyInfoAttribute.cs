/*
 * Declares an attribute that takes one string, which the constructor does not store.
 */
using System;

namespace DanteSerialUpdate
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string info)
        {
        }
    }
}
