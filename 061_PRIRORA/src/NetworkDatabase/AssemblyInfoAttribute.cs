/*
 * Declares an internal attribute that accepts a string argument and discards it.
 */
namespace NetworkDatabase
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
