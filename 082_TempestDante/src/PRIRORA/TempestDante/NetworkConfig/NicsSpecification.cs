using System.Collections.Generic;

namespace PRIRORA.TempestDante.NetworkConfig
{
    /// <summary>
    /// The names of the network interfaces Dante is to use: the primary and, for a redundant
    /// network, the secondary.
    /// </summary>
    public class NicsSpecification
    {
        public string PrimaryInterfaceName { get; set; }

        public string SecondaryInterfaceName { get; set; }

        /// <summary>
        /// The named interfaces, primary first, in the order the ConMon manager takes them.
        /// </summary>
        public IEnumerable<string> InConMonManagerOrder
        {
            get
            {
                if (!string.IsNullOrEmpty(PrimaryInterfaceName)) yield return PrimaryInterfaceName;
                if (!string.IsNullOrEmpty(SecondaryInterfaceName)) yield return SecondaryInterfaceName;
            }
        }

        public override string ToString()
        {
            return string.Format("primary {0}, secondary {1}", PrimaryInterfaceName ?? "(none)", SecondaryInterfaceName ?? "(none)");
        }
    }
}
