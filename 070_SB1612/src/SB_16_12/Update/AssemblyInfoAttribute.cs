/*
 * Declares an attribute taking one string, which the constructor does not store.
 */
using System;

namespace SB_16_12.Update
{
    class AssemblyInfoAttribute : Attribute 
    {
        public AssemblyInfoAttribute(string str) 
        { 
        }
    }
}
