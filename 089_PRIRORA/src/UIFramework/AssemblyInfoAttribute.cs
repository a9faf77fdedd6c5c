/*
 * Declares an attribute taking one string that its constructor ignores.
 */
using System;

namespace UIFramework
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str)
        { 
        
        }
    }
}
