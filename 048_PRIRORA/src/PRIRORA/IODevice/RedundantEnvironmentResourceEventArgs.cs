/*
 * Immutable event arguments that name one resource by redundancy rank and zero-based index.
 * RedundancyStatusEventArgs extends them and reuses their text form.
 */
using System;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice
{
    public class RedundantEnvironmentResourceEventArgs : EventArgs
    {
        private readonly RedundancyRank environmentRedundancyRank;
        private readonly int index;

        public RedundantEnvironmentResourceEventArgs(
            RedundancyRank environmentRedundancyRank,
            int index
        )
        {
            this.environmentRedundancyRank = environmentRedundancyRank;
            // The index is stored without a range check, so callers must validate it first, as
            // RedundancyController does before constructing.
            this.index = index;
        }

        /// <summary>
        /// The resource's IODevice Environment Redundancy Rank.
        /// </summary>
        public RedundancyRank EnvironmentRedundancyRank
        {
            get
            {
                return environmentRedundancyRank;
            }
        }

        /// <summary>
        /// Zero-based index of the resource being referenced.
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
        }

        public override string ToString()
        {
            // For index 3 this gives "Index 3 in <rank> IODevice environment", where the rank text
            // comes from its own ToString.
            return string.Format(
                "Index {0} in {1} IODevice environment",
                Index,
                EnvironmentRedundancyRank
            );
        }
    }
}
