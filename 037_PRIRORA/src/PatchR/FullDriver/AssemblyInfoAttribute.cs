/*
 * Declares a string-taking attribute whose constructor ignores its argument.
 */
namespace PatchR.FullDriver
{
	internal class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
