/*
 * Attribute taking one string argument, which the constructor discards without storing.
 */
using System;

namespace NetworkIOUpdater
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
