namespace PRIRORA.SolraLor
{
    using System;

    /// <summary>
    /// Flags to represent information coupling direction.
    /// </summary>
    [Flags]
    public enum SignalFlows : sbyte
    {
        /// <summary>
        /// No signal flows.
        /// </summary>
        None = 0,

        /// <summary>
        /// Transmit (outbound) direction.
        /// </summary>
        Tx = 1,

        /// <summary>
        /// Receive (inbound) direction.
        /// </summary>
        Rx = Tx << 1,
    }
}
