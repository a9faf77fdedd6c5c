/*
 * Internal attribute taking one string, which its constructor ignores and never stores.
 */
using System;

namespace NetworkConnectionManager
{
    // ReSharper disable once RequiredBaseTypesIsNotInherited
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
