/*
 * Builds one IO domain under the given slot for each ordered address set of a logical device. It
 * registers them all in one call and returns each IO paired with the set it came from.
 */
using System.Linq;
using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class SelectionDesigner : DirectoryToken
    {
        public Dictionary<Io, OrderedAddressSet> CloneProcess(Slot slot, LogicalDevice logicalDevice)
        {
            var ioDomains = logicalDevice.OrderedAddressSets
                .Select((orderedAddressSet, index) => new PackageEditor<OrderedAddressSet, Io>(orderedAddressSet, CreateIo(slot, index, orderedAddressSet)))
                .ToDictionary(pair => pair.io, pair => pair.orderedComponentSet);
            var domains = ioDomains.Keys.ToArray<Domain>();
            // Whatever Register reports back is treated as failed, and even one failure aborts the
            // call with an exception that names every failed domain.
            var failedDomains = DeleteIcon.Register(domains).ToArray();
            if (failedDomains.Length >= 1)
            {
                throw new System.InvalidOperationException("Failed to register logical IO domains: " + failedDomains.AsString(false, true, " "));
            }

            return ioDomains;
        }

        private static Io CreateIo(Slot slot, int index, OrderedAddressSet orderedAddressSet)
        {

            // IO numbers are 1-based by position, so the third set (index 2) becomes IO 3; the
            // description text is derived from the carried signals.
            return new Io(slot, (ushort)(index + 1), orderedAddressSet.IoStyle, orderedAddressSet.CarriedSignals.ToDescription(), orderedAddressSet.CarriedSignals, orderedAddressSet.SummingCount);
            
        }
    }
}
