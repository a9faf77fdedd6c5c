namespace PRIRORA.SolraLor.Domains
{
    using System;
    using System.Collections.Generic;

    using PRIRORA;

    /// <summary>
    /// Registers affinity (relationship) between pairs of <see cref="Address"/> in a <see cref="Domain"/>.
    /// </summary>
    public interface IRegistersAffinities
    {
        /// <summary>
        /// Adds two <see cref="Address"/> references to a mapping.
        /// </summary>
        /// <param name="first"><see cref="Address"/> as a key for the association.</param>
        /// <param name="second"><see cref="Address"/> as a value for the association.</param>
        /// <returns><see langword="true"/> if association is entirely successful, <see langword="false"/> if there were associations for both supplied addresses or their associations were inconsistent.</returns>
        bool Register(Address first, Address second);

        /// <summary>
        /// Removes an <see cref="Address"/> from the affinities mapping.
        /// </summary>
        /// <param name="address"><see cref="Address"/> to be deleted as a key and/or value.</param>
        /// <returns><see langword="true"/> if deissociation is successful, otherwise <see langword="false"/>.</returns>
        bool Deregister(Address address);

        /// <summary>
        /// Retrieves association of <see cref="Domain"/>-to-<see cref="Domain"/> using a single <see cref="Address"/>.
        /// </summary>
        /// <param name="address"><see cref="Address"/> to be used in the lookup (as a key).</param>
        /// <returns>Lookup <see cref="Domain"/> if found, otherwise null.</returns>
        Domain Lookup(Address address);

        /// <summary>
        /// Retrieves key-value pairs of affinities in <see cref="Address"/>.
        /// </summary>
        /// <returns>Enumerable collection of key-value pairs of affinities in address.</returns>
        Dictionary<Address, Address> GetRegisteredPairs();

        #region Events and Delegates

        /// <summary>
        /// Event handler for register affinity change to <see cref="Address"/>.
        /// </summary>
        event EventHandler<MappingEventArgs> RegisteredAffinity;

        /// <summary>
        /// Event handler for deregister affinity change to <see cref="Address"/>.
        /// </summary>
        event EventHandler<MappingEventArgs> DeregisteredAffinity;

        #endregion Events and Delegates
    }
}
