namespace PRIRORA.SolraLor
{
    using System;

    /// <summary>
    /// Use to define the Layers that can exist within the the current path.
    /// </summary>
    [Flags]
    public enum Layers
    {
        /// <summary>
        /// There is no layer active on the path.
        /// </summary>
        None = 0,

        /// <summary>
        /// Layer created by the automatic software.
        /// </summary>
        Automatic = 1,

        /// <summary>
        /// Layer created by the operators.
        /// </summary>
        Operator = 1 << 1,

        /// <summary>
        /// Layer created by a remote operator.
        /// </summary>
        Remote = 1 << 2,

        /// <summary>
        /// Indicates a broken route.
        /// </summary>
        Disconnected = 1 << 3,
    }
}
