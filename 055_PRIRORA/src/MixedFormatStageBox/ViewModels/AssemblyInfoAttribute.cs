/*
 * Declares an attribute whose constructor accepts a string and discards it.
 */
namespace MixedFormatStageBox.ViewModels
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        { }
    }
}
