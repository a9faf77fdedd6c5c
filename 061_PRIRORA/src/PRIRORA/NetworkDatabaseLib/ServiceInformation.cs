/*
 * Describes one service by its type name and a list of base address strings. It has helpers to
 * merge address lists, pick or list URIs, drop named-pipe addresses, and print or clone the
 * record. Addresses are parsed with new Uri only when needed, so a malformed string throws
 * UriFormatException from those helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkUtils;


namespace PRIRORA.NetworkDatabaseLib
{
    public class ServiceInformation : ICloneable
    {
        public ServiceInformation()
        {
        }

        public string ServiceTypeName { get; set; }

        /// <summary>
        /// Text after the last dot, so "A.B.Echo" gives "Echo"; with no dot, LastIndexOf returns -1
        /// and the whole name is returned.
        /// </summary>
        public string ServiceTypeNameLastPart {
            get => ServiceTypeName.Substring(ServiceTypeName.LastIndexOf('.') + 1);
        }

        public List<string> BaseAddresses { get; set; }

        /// <summary>
        /// Appends the other record's addresses unchanged; duplicates are kept.
        /// </summary>
        public void Combine(ServiceInformation serviceInformation)
        {
            foreach (var address in serviceInformation.BaseAddresses)
                BaseAddresses.Add(address);
        }

        /// <summary>
        /// Returns the first address whose scheme matches exactly, such as "net.tcp", or null when
        /// none does.
        /// </summary>
        public Uri GetUri(string scheme)
        {
            foreach (var address in BaseAddresses)
            {
                var uri = new Uri(address);

                if (uri.Scheme == scheme)
                return uri;
            }

            return null;
        }

        public IEnumerable<Uri> GetAllUris()
        {
            var result = new List<Uri>(BaseAddresses.Count);

            result.AddRange(BaseAddresses.Select(address => new Uri(address)));

            return result;
        }

        public string BaseAddressesAsString => BaseAddressHelper.BaseAddressesAsString(BaseAddresses);

        /// <summary>
        /// Builds a new list without net.pipe addresses and assigns it, leaving any list shared
        /// elsewhere untouched.
        /// </summary>
        public void RemoveNamedPipeEndpoints()
        {
            var serviceBaseAddresses = new List<string>();

            foreach (var address in BaseAddresses)
            {
                var uri = new Uri(address);

                if (uri.Scheme != Uri.UriSchemeNetPipe)
                    serviceBaseAddresses.Add(address);
            }

            BaseAddresses = serviceBaseAddresses;
        }

        public bool HasAtLeastOneEndpoint()
        {
            return BaseAddresses.Count >= 1;
        }

        public void Show(string preamble, bool longform = true)
        {
            if (longform)
                Console.WriteLine($"{preamble}{ServiceTypeName} {BaseAddressesAsString}");
            else
                Console.WriteLine($"{preamble}{ServiceTypeNameLastPart} {BaseAddressesAsString}");
        }

        public override string ToString()
        {
            return ServiceTypeName + BaseAddressesAsString;
        }

        /// <summary>
        /// Copies the address list, so changes to the clone's list don't reach this record.
        /// </summary>
        public object Clone()
        {
            var clone = new ServiceInformation
            {
                ServiceTypeName = ServiceTypeName,
                BaseAddresses = new List<string>(BaseAddresses)
            };

            return clone;
        }
    }
}
