using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;

namespace SolraLor {
    /// <summary>
    /// Format labellers provider base that supports no formats.
    /// </summary>
    internal abstract class MethodResolverDriveConverter :IProvidesFormatLabellers {
        protected MethodResolverDriveConverter() {
        }

        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId formatId) {
            // No format is supported, so any lookup throws.
            throw new System.NotSupportedException();
        }
    }
}
