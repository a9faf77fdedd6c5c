/*
 * Shared MEF part that creates the IO domains for a logical device under a given slot.
 * DeleteClient makes one Io per ordered address set, numbered from 1 in set order. It registers
 * them all in one call and returns a map from each Io to its address set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	[Export,PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class PageDictionaryBuilderType : ServerScopeBuilderType
	{
		public PageDictionaryBuilderType()
		{
		}

		public Dictionary<Io, OrderedAddressSet> DeleteClient(Slot slot, LogicalDevice logicalDevice)
		{
			
			Dictionary<Io, OrderedAddressSet> dictionary;
			Domain[] array;
			Domain[] array1;
			IEnumerable<EditorLayoutBuilderType<OrderedAddressSet, Io>> ioPairs = logicalDevice.OrderedAddressSets.Select<OrderedAddressSet, EditorLayoutBuilderType<OrderedAddressSet, Io>>((addressSet, index) => new EditorLayoutBuilderType<OrderedAddressSet, Io>(addressSet, PageDictionaryBuilderType.CreateIo(slot, index, addressSet)));
			dictionary = ioPairs.ToDictionary<EditorLayoutBuilderType<OrderedAddressSet, Io>, Io, OrderedAddressSet>(pair => pair.io, pair => pair.orderedComponentSet);
			array = dictionary.Keys.ToArray<Domain>();
			array1 = this.DomainsManager.Register(array).ToArray<Domain>();
			// The domains that Register returns are taken as failures. A non-empty result is
			// listed in the exception message, and the built dictionary is not returned.
			if (array1.Length <= 0)
			{
				return dictionary;
			}
			throw new InvalidOperationException("Failed to register logical IO domains: " + array1.AsString<Domain>(false, true, " "));
		}

		private static Io CreateIo(Slot slot, int index, OrderedAddressSet addressSet)
		{
			// The index is zero-based, so the first set gets Io index 1. The Io's name is the
			// CarriedSignals value as text.
			return new Io(slot, (ushort)(index + 1), addressSet.IoStyle, (addressSet.CarriedSignals).ToString(), addressSet.CarriedSignals, addressSet.SummingCount);
		}
	}
}
