/*
 * Declares an internal attribute whose constructor accepts one string and keeps no state.
 */
namespace NetworkUtils.Platform
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute( string str )
        {
            
        }
    }
}
