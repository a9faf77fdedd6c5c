/*
 * Declares an attribute whose constructor takes a string and keeps nothing.
 */
namespace SB_16_12.ViewModels
{
using System;

    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
