namespace PRIRORA.SolraLor
{
    using System;

    /// <summary>
    /// Capable of having a user name.
    /// </summary>
    public interface INameable
    {
        /// <summary>
        /// User-defined name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Raised when Name is changed.
        /// </summary>
        event EventHandler<NameChangedEventArgs> NameChanged;
    }
}
