/*
 * An attribute whose single string constructor argument is accepted but not stored.
 */
namespace NetworkConnectedClientManager
{
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute( string str )
        {
        }
    }
}
