namespace PRIRORA.SolraLor
{
    using System;

    /// <summary>
    /// Implemented capability of being rendered into string form.
    /// </summary>
    public interface INetDecoratable
    {
        /// <summary>
        /// Renders into string representation with flags.
        /// </summary>
        /// <param name="flags"><see cref="DecoratedStringFlags"/> for string rendering levels of detail.</param>
        /// <returns>Rendered string of this instance.</returns>
        string ToDecoratedString(DecoratedStringFlags flags);
    }

    /// <summary>
    /// Flags combine, so SingleLine | Verbose (3) asks for a verbose one-line rendering. None (0)
    /// is meant only for objects deemed null.
    /// </summary>
    [Flags]
    public enum DecoratedStringFlags
    {
        /// <summary>
        /// No embellishments, suitable only for an object deemed null.
        /// </summary>
        None = 0,

        /// <summary>
        /// Concatenates all items in a multi-line decorated string to one line.
        /// </summary>
        SingleLine = 1,

        /// <summary>
        /// Includes type annotations, addresses, and domain index complete with its lock state appended.
        /// </summary>
        Verbose = 1 << 1
    }
}
