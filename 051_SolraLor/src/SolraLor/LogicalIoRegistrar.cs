/*
 * Creates one Io under a slot for each ordered address set of a logical device, registers them all
 * as domains in one call, and returns each Io mapped to its address set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Intended for use in implementing two generic logicals devices such as Verbs.CreateByteSequenceLogicals
	/// and Verbs.ReceiveByteSequenceLogicals at the communications protocol level.
	/// </summary>
	internal sealed class LogicalIoRegistrar : DomainRegistrarBase
    {
        public LogicalIoRegistrar()
		{
		}

        public Dictionary<Io, OrderedAddressSet> RegisterLogicalIos(Slot slot, LogicalDevice logicalDevice)
        {
            // The Select overload supplies each set's position, so the first set becomes Io index
            // 1 and the second Io index 2; the result is keyed by Io.
            Dictionary<Io, OrderedAddressSet> result = Enumerable.ToDictionary(Enumerable.Select(logicalDevice.OrderedAddressSets, (addressSet, index) => new AssistantResolverEditorSerializer<OrderedAddressSet, Io>(addressSet, CreateIo(slot, index, addressSet))), pair => pair.io, pair => pair.orderedComponentSet);
			Domain[] array = result.Keys.ToArray();
			Domain[] array2 = Domains.Register(array).ToArray();
			// Register hands back the domains it failed to register, and any of them turns into an
			// exception instead of a result.
			if (array2.Length != 0)
			{
				throw new InvalidOperationException("Failed to register logical IO domains: " + array2.AsString(false, true));
			}
			return result;
		}

		private static Io CreateIo(Slot slot, int index, OrderedAddressSet addressSet)
		{
			return new Io(slot, (ushort)(index + 1), addressSet.IoStyle, addressSet.CarriedSignals.ToDescription(), addressSet.CarriedSignals, addressSet.SummingCount);
		}
	}
}
