namespace PRIRORA.SolraLor.Domains
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Specifies core (snapshot/assignment) behaviours for redirecting domains.
    /// </summary>
    public interface IRedirectsDomains
    {
        /// <summary>
        /// Starts the redirection of a collection of addresses according to their mapping to assigned addresses.
        /// </summary>
        /// <param name="addressesToMap">Dictionary from <see cref="Address"/> to <see cref="Address"/> that will be redirected.</param>
        /// <returns>Addresses that are not eligible for redirection, to be added externally (Redirector cannot do this; it has no knowledge as to the local host's NetManager).</returns>
        List<Address> StartRedirection(Dictionary<Address, Address> addressesToMap);

        /// <summary>
        /// Stops redirection of a collection of addresses.
        /// </summary>
        /// <param name="address"><see cref="Address"/> to stop redirecting.</param>
        /// <returns><see langword="true"/> if redirection stopping was successful, otherwise <see langword="false"/>.</returns>
        bool StopRedirection(Address address);

        /// <summary>
        /// Retrieves a redirected <see cref="Domain"/> by its <see cref="Address"/>.
        /// </summary>
        /// <param name="address"><see cref="Address"/> of the redirected <see cref="Domain"/> to retrieve.</param>
        /// <returns><see cref="Domain"/> if exactly one redirected domain is found using the provided address; otherwise <see langword="null"/>.</returns>
        Domain GetRedirectedDomain(Address address);

        /// <summary>
        /// Retrieves a set of redirected <see cref="Domain"/> by their <see cref="Address"/>.
        /// </summary>
        /// <param name="addresses">Collection of <see cref="Address"/> of the redirected <see cref="Domain"/> to retrieve.</param>
        /// <returns>Array of <see cref="Domain"/> representing the matched domains; if an <see cref="Address"/> does not match by specified <paramref name="addresses"/>, their index will be filled with <see langword="null"/>.</returns>
        Domain[] GetRedirectedDomains(IEnumerable<Address> addresses);

        /// <summary>
        /// Retrieves the original (non-redirected) <see cref="Domain"/> by its <see cref="Address"/>.
        /// </summary>
        /// <param name="address"><see cref="Address"/> of the *redirected* <see cref="Domain"/> whose original implementation is to be retrieved.</param>
        /// <returns><see cref="Domain"/> if exactly one domain matching the specified address is found; otherwise <see langword="null"/>.</returns>
        Domain GetOriginalDomain(Address address);

        /// <summary>
        /// Retrieves the original (non-redirected) <see cref="Domain"/> by its <see cref="Address"/>.
        /// </summary>
        /// <param name="addresses">Collection of <see cref="Address"/> of the *redirected* <see cref="Domain"/> whose original implementation is to be retrieved.</param>
        /// <returns>Array of original <see cref="Domain"/> retrieved by exact <see cref="Address"/>; if an <see cref="Address"/> does not match by specified <paramref name="addresses"/>, their index will be filled with <see langword="null"/>.</returns>
        Domain[] GetOriginalDomains(IEnumerable<Address> addresses);
    }
}
