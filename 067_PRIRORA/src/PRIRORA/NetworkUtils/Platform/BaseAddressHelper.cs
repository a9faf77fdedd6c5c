/*
 * Formats a sequence of base addresses as one bracketed, comma-separated string for display; for
 * example, "a" and "b" give "[a, b]", and an empty sequence gives "[]".
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PRIRORA.NetworkUtils.Platform
{
    public static class BaseAddressHelper
    {
        public static string BaseAddressesAsString(IEnumerable<string> baseAddresses)
        {
            var basesString = new StringBuilder("[");
            basesString.Append(string.Join(", ", baseAddresses.ToArray()));
            basesString.Append("]");
            return basesString.ToString();
        }
    }
}
