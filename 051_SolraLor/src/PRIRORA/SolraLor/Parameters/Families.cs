namespace PRIRORA.SolraLor.Parameters
{
    using System;

    /// <summary>
    /// Represents types of families. Used to allow the state of a group of parameters to be pegged together.
    /// </summary>
    [Flags]
    public enum Families
    {
        /// <summary>
        /// Represents a non-family.
        /// </summary>
        None = 0,

        /// <summary>
        /// Represents the live family
        /// </summary>
        Live = 1,

        /// <summary>
        /// Represents the net i/o family.
        /// </summary>
        NetIo = 1 << 1,
    }
}
