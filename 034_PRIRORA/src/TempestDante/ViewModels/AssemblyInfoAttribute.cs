/*
 * An attribute whose constructor takes one string and stores nothing.
 */
using PRIRORA.NetworkTypes;

namespace TempestDante.ViewModels
{
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) : base() { }
    }
}
