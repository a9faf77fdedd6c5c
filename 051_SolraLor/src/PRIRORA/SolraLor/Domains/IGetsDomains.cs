namespace PRIRORA.SolraLor.Domains
{
    using System.Collections.Generic;
    using NetworkTypes.RoutingAssignerArgs;

    /// <summary>
    /// Retrieves domains by <see cref="Address"/>, by <see cref="DomainName"/>.
    /// </summary>
    public interface IGetsDomains
    {
        /// <summary>
        /// Retrieves a <see cref="Domain"/> using an <see cref="Address"/> as the key.
        /// </summary>
        /// <param name="address"><see cref="Address"/> to use as a <see cref="Domain"/> key.</param>
        /// <returns><see cref="Domain"/> corresponding to the <paramref name="address"/> provided.</returns>
        Domain Get(Address address);

        /// <summary>
        /// Resolves a <see cref="Domain"/> from a <see cref="DomainName"/> using a <see cref="IoStyle"/>.
        /// </summary>
        /// <param name="domainName"><see cref="DomainName"/> to use as a <see cref="Domain"/> key.</param>
        /// <param name="ioStyle"><see cref="IoStyle"/> to be applied.</param>
        /// <returns><see cref="Address"/> corresponding to the <paramref name="domainName"/> provided.</returns>
        Address Resolve(DomainName domainName, IoStyle ioStyle = default(IoStyle));

        /// <summary>
        /// Looks up the <see cref="DomainName"/> by its <see cref="Domain"/>.
        /// </summary>
        /// <param name="address"><see cref="Domain"/> used as a key in the lookup.</param>
        /// <param name="fields">The optional list of fields, indicating the exact portions of the <paramref name="address"/> used in the lookup.</param>
        /// <returns><see cref="DomainName"/> for the specified <see cref="Address"/>.</returns>
        DomainName Lookup(Address address, List<string> fields);
    }
}
