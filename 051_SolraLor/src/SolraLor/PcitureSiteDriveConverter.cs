/*
 * Supplies an abstract label-format base whose format label is empty and whose label arrays have
 * no entries.
 */
using PRIRORA.SolraLor;

namespace SolraLor {
    /// <summary>
    /// Labels format base that provides only empty labels.
    /// </summary>
    internal abstract class PcitureSiteDriveConverter :ILabelsFormat {
        protected PcitureSiteDriveConverter() {
        }

        public string FormatLabel {
            get {
                return string.Empty;
            }
        }

        public string[] ComponentLabels {
            get {
                // Each read allocates a new zero-length array instead of returning null.
                return new string[0];
            }
        }

        public string[] ComponentFullLabels {
            get {
                return new string[0];
            }
        }
    }
}
