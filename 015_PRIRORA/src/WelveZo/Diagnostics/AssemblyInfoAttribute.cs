/*
 * Attribute taking one string argument, which it does not keep.
 */
using System;
using PRIRORA.CmdInterp;

namespace WelveZo.Diagnostics
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
