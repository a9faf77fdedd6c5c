/*
 * Formats a sequence of base addresses as one bracketed, comma-separated string: "a" and "b" give
 * "[a, b]", and an empty sequence gives "[]".
 */
namespace PRIRORA.NetworkUtils
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public static class BaseAddressHelper
    {
        public static string BaseAddressesAsString(IEnumerable<string> baseAddresses)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            sb.Append(string.Join(", ", baseAddresses.ToArray()));
            sb.Append("]");

            return sb.ToString();
        }
    }
}
