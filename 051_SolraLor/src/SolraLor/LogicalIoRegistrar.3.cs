/*
 * Creates one Io under the given slot for each ordered address set of a logical device. It
 * registers all the Ios as domains in a single call and returns each Io mapped to the set it came
 * from. If any registration is rejected, the method throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    [SuppressMessage("ReSharper", "StyleCop.SA1649")]
    internal sealed class LogicalIoRegistrar : DomainManagementBase
    {
        public LogicalIoRegistrar()
        {
        }

        public Dictionary<Io, OrderedAddressSet> RegisterLogicalIos(Slot slot, [NotNull] LogicalDevice logicalDevice)
        {
            // This Select overload supplies each set's zero-based position. Each Io is paired with
            // its set in an AssemblyInvokerPluginEventArgs, whose io and orderedComponentSet
            // fields become the dictionary key and value.
            var ios =
                logicalDevice.OrderedAddressSets.Select((addressSet, index) => new AssemblyInvokerPluginEventArgs<OrderedAddressSet, Io>(addressSet, CreateIo(slot, index, addressSet)))
                     .ToDictionary(pair => pair.io, pair => pair.orderedComponentSet);

            var domains = ios.Keys.ToArray<Domain>();
            var failed = this.DomainsManager.Register(domains).ToArray();
            if (failed.Length != 0)
            {
                throw new InvalidOperationException(
                    "Failed to register logical IO domains: " + failed.AsString(false, true, " "));
            }

            return ios;
        }

        [NotNull]
        private static Io CreateIo(Slot slot, int index, OrderedAddressSet addressSet)
        {
            // Io indices are one-based, so the first set gets 1 and the third gets 3. The Io name
            // is the description of the set's carried signals.
            return new Io(
                slot, (ushort)(index + 1), addressSet.IoStyle, addressSet.CarriedSignals.ToDescription(), addressSet.CarriedSignals, addressSet.SummingCount);
        }
    }
}
