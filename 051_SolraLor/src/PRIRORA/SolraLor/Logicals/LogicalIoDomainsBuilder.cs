using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Logicals
{
    /// <summary>
    /// Helper class to derive, validate and register logical IO domains
    /// </summary>
    internal sealed class LogicalIoDomainsBuilder : DomainsManagerUser
    {
        public LogicalIoDomainsBuilder() { }
        /// <summary>
        /// Creates one IO domain per ordered address set and registers them all; any registration
        /// failure throws and lists the failed domains.
        /// </summary>
        public Dictionary<Io, OrderedAddressSet> CreateIoDomains(Slot slot, LogicalDevice logicalDevice)
        {
            // This is the collection of addresses for each port in the device (* 0:0:0:0)
            // We use this as the base for generating the IO Domain port hierarchy.
            var result = logicalDevice.OrderedAddressSets.Select((orderedComponentSet, index) => new { orderedComponentSet, io = CreateIo(slot, index, orderedComponentSet) }).ToDictionary(pair => pair.io, pair => pair.orderedComponentSet);

            var io = result.Keys.ToArray<Domain>();
            var failures = DomainsManager.Register(io).ToArray();
            if (failures.Length > 0)
            {
                throw new InvalidOperationException("Failed to register logical IO domains: " + failures.AsString(false, true, " "));
            }

            return result;
        }

        static Io CreateIo(Slot slot, int index, OrderedAddressSet addressSet)
        {
            // IO indices are one-based: the first address set gets index 1.
            return new Io(slot, (ushort)(index + 1), addressSet.IoStyle, addressSet.CarriedSignals.ToDescription(), addressSet.CarriedSignals, addressSet.SummingCount);
        }
    }
}
