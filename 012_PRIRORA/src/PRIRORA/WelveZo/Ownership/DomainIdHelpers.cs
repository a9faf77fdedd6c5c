/*
 * Answers two questions about a DomainId value as extension methods: whether it is a declared enum
 * entry, and whether its entry carries an IndexedAttribute whose IsIndexed is true. Both sets are
 * built once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.WelveZo.Ownership
{
	public static class DomainIdHelpers
	{
		#region Defined domain enumeration
		/// <summary>
		/// An integer cast to DomainId that matches no declared entry is not in this set, so
		/// IsDefined returns false for it.
		/// </summary>
		private static readonly HashSet<DomainId> _definedIdEnumeration = new HashSet<DomainId>(Enum.GetValues(typeof(DomainId)).Cast<DomainId>());

		public static bool IsDefined(this DomainId domainId) => 
			_definedIdEnumeration.Contains(domainId);
		#endregion

		#region Indexed domain enumeration
		/// <summary>
		/// The enumeration of the domains marked with [Indexed].
		/// </summary>
		private static readonly HashSet<DomainId> _indexedDomains = new HashSet<DomainId>(
			PRIRORA.UtilsLib.AttributeHelpers.GetFromEnumEntries<DomainId, IndexedAttribute>()
				.Where(_ => _.Value != null && _.Value.IsIndexed).Select(_ => _.Key));

		public static bool IsIndexed(this DomainId domainId) => _indexedDomains.Contains(domainId);
		#endregion
	}
}
