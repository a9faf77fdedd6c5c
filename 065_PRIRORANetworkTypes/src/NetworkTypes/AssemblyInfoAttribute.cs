/*
 * Declares an attribute that takes one string argument and discards it, storing nothing.
 */
namespace NetworkTypes
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
