/*
 * Event arguments that add a hardware-reported redundancy status to the inherited rank and index.
 * RedundancyController raises them only after the index passes its reported-status bounds check.
 */
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.IODevice
{
    public class RedundancyStatusEventArgs : RedundantEnvironmentResourceEventArgs
    {
        private readonly RedundancyStatus redundancyStatus;

        public RedundancyStatusEventArgs
        (
            RedundancyRank environmentRedundancyRank,
            int index,
            RedundancyStatus redundancyStatus
        )
            : base(environmentRedundancyRank, index)
        {
            this.redundancyStatus = redundancyStatus;
        }

        /// <summary>
        /// RedundancyStatus
        /// </summary>
        public RedundancyStatus RedundancyStatus
        {
            get
            {
                return redundancyStatus;
            }
        }

        public override string ToString()
        {
            // Puts the status in front of the base text, for example "<status> at Index 2 in
            // <rank> IODevice environment".
            return string.Format("{0} at {1}", RedundancyStatus, base.ToString());
        }
    }
}
