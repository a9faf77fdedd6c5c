using System.Text.RegularExpressions;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Extension methods for ComponentType.
    /// </summary>
    public static class ComponentTypeEx
    {
        /// <summary>
        /// Shortens the enum name by removing all lower-case letters; AudioServer becomes AS.
        /// </summary>
        public static string ShortEnumName(this ComponentType type)
        {
            return Regex.Replace(type.ToString(), "[a-z]", string.Empty);
        }
    }
}
