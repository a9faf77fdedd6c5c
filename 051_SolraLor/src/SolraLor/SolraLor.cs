/*
 * Provides small immutable generic pairs with value equality, a pass that resolves domain aliasing
 * across a network table, several abstract base types whose interface members return fixed empty
 * values or throw, and NetTable extension methods. Each pair stores two readonly values behind
 * renamed accessors and compares, hashes and prints them in first-then-second order.
 * PackageTreeDirectoryManager walks every domain in the table and asks the alias resolver for each
 * aliased target. It records every target found in a set, then makes a second pass that resets
 * aliasing on domains marked as aliased-by that no alias reached; the two passes must run in that
 * order and before disposal. The extension methods filter a table's hosts down to grouped ones,
 * and forward domain replacement with a chosen child-domain selector.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
namespace SolraLor
{
	/// <summary>
	/// Immutable pair read through domain (first) and index (second). Both values are fixed by the
	/// constructor and never change, so the equality and hash stay stable while an instance is used
	/// as a dictionary key or hash set member.
	/// </summary>
	internal sealed class DriveEditorDirectoryManager<T0, T1>
	{
		/// <summary>
		/// Hidden from the debugger's variable view; the public accessor shows the same value.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 first;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 second;

		public T0 domain
		{
			get
			{
				return first;
			}
		}

		public T1 index
		{
			get
			{
				return second;
			}
		}

		/// <summary>
		/// Stores both values exactly as given. Nulls are accepted, and Equals, GetHashCode and
		/// ToString each handle them without throwing.
		/// </summary>
		[DebuggerHidden]
		public DriveEditorDirectoryManager(T0 first, T1 second)
		{
			this.first = first;
			this.second = second;
		}

		/// <summary>
		/// Value equality. The argument must be this exact closed generic type; the class is
		/// sealed, so `as` yields null for anything else, including null, and the result is false.
		/// Then the first values are compared, and the second only if the first match, each with
		/// the default comparer, which treats two nulls as equal. The == operator is not
		/// overloaded, so it still compares references.
		/// </summary>
		[DebuggerHidden]
		public override bool Equals(object value)
		{
			DriveEditorDirectoryManager<T0, T1> driveEditorDirectoryManager = value as DriveEditorDirectoryManager<T0, T1>;
			if (driveEditorDirectoryManager != null && EqualityComparer<T0>.Default.Equals(first, driveEditorDirectoryManager.first))
			{
				return EqualityComparer<T1>.Default.Equals(second, driveEditorDirectoryManager.second);
			}
			return false;
		}

		/// <summary>
		/// Combines the hashes in order: a per-class seed times the multiplier, plus the first
		/// hash, all times the multiplier again, plus the second hash. The default comparer hashes
		/// null as 0. Swapping the two values generally changes the result. Only the seed product
		/// sits inside unchecked; the rest wraps on overflow unless the build enables checked
		/// arithmetic, in which case large hashes throw OverflowException.
		/// </summary>
		[DebuggerHidden]
		public override int GetHashCode()
		{
			return (unchecked(260662638 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
		}

		/// <summary>
		/// For values 3 and 7 this yields "{ domain = 3, index = 7 }". Doubled braces print as
		/// single braces. A null value becomes null through ?. and prints as an empty field, so a
		/// null first gives "{ domain = , index = 7 }".
		/// </summary>
		[DebuggerHidden]
		public override string ToString()
		{
			return string.Format((IFormatProvider)null, "{{ domain = {0}, index = {1} }}", new object[] { first?.ToString(), second?.ToString() });
		}
	}
	/// <summary>
	/// Same pair shape and rules, with accessors domain and signalCarrier. Instances never equal a
	/// pair of another class even with the same contents, because Equals requires the exact type.
	/// </summary>
	internal sealed class ConfigCollectionDirectoryManager<T0, T1>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 first;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 second;

		public T0 domain
		{
			get
			{
				return first;
			}
		}

		public T1 signalCarrier
		{
			get
			{
				return second;
			}
		}

		[DebuggerHidden]
		public ConfigCollectionDirectoryManager(T0 first, T1 second)
		{
			this.first = first;
			this.second = second;
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			ConfigCollectionDirectoryManager<T0, T1> configCollectionDirectoryManager = value as ConfigCollectionDirectoryManager<T0, T1>;
			if (configCollectionDirectoryManager != null && EqualityComparer<T0>.Default.Equals(first, configCollectionDirectoryManager.first))
			{
				return EqualityComparer<T1>.Default.Equals(second, configCollectionDirectoryManager.second);
			}
			return false;
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			return (unchecked(-306684258 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			return string.Format((IFormatProvider)null, "{{ domain = {0}, signalCarrier = {1} }}", new object[] { first?.ToString(), second?.ToString() });
		}
	}
	/// <summary>
	/// Same pair shape, exposing groupableDomain first and data second, with its own hash seed.
	/// </summary>
	internal sealed class SymbolConverterDirectoryManager<T0, T1>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 first;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 second;

		public T0 groupableDomain
		{
			get
			{
				return first;
			}
		}

		public T1 data
		{
			get
			{
				return second;
			}
		}

		[DebuggerHidden]
		public SymbolConverterDirectoryManager(T0 first, T1 second)
		{
			this.first = first;
			this.second = second;
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			SymbolConverterDirectoryManager<T0, T1> symbolConverterDirectoryManager = value as SymbolConverterDirectoryManager<T0, T1>;
			if (symbolConverterDirectoryManager != null && EqualityComparer<T0>.Default.Equals(first, symbolConverterDirectoryManager.first))
			{
				return EqualityComparer<T1>.Default.Equals(second, symbolConverterDirectoryManager.second);
			}
			return false;
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			return (unchecked(-335231645 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			return string.Format((IFormatProvider)null, "{{ groupableDomain = {0}, data = {1} }}", new object[] { first?.ToString(), second?.ToString() });
		}
	}
	/// <summary>
	/// Same pair shape, but with capitalised accessors Id and Domain; the ToString labels use the
	/// same capitalisation.
	/// </summary>
	internal sealed class ConfigLayoutDirectoryManager<T0, T1>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 first;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 second;

		public T0 Id
		{
			get
			{
				return first;
			}
		}

		public T1 Domain
		{
			get
			{
				return second;
			}
		}

		[DebuggerHidden]
		public ConfigLayoutDirectoryManager(T0 first, T1 second)
		{
			this.first = first;
			this.second = second;
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			ConfigLayoutDirectoryManager<T0, T1> configLayoutDirectoryManager = value as ConfigLayoutDirectoryManager<T0, T1>;
			if (configLayoutDirectoryManager != null && EqualityComparer<T0>.Default.Equals(first, configLayoutDirectoryManager.first))
			{
				return EqualityComparer<T1>.Default.Equals(second, configLayoutDirectoryManager.second);
			}
			return false;
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			return (unchecked(1734999787 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			return string.Format((IFormatProvider)null, "{{ Id = {0}, Domain = {1} }}", new object[] { first?.ToString(), second?.ToString() });
		}
	}
	/// <summary>
	/// Same pair shape, ordered groupingId then domain, which is the reverse of the domain-first
	/// pairs above. Positional construction must follow this order.
	/// </summary>
	internal sealed class StubConverterDirectoryManager<T0, T1>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 first;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 second;

		public T0 groupingId
		{
			get
			{
				return first;
			}
		}

		public T1 domain
		{
			get
			{
				return second;
			}
		}

		[DebuggerHidden]
		public StubConverterDirectoryManager(T0 first, T1 second)
		{
			this.first = first;
			this.second = second;
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			StubConverterDirectoryManager<T0, T1> stubConverterDirectoryManager = value as StubConverterDirectoryManager<T0, T1>;
			if (stubConverterDirectoryManager != null && EqualityComparer<T0>.Default.Equals(first, stubConverterDirectoryManager.first))
			{
				return EqualityComparer<T1>.Default.Equals(second, stubConverterDirectoryManager.second);
			}
			return false;
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			return (unchecked(-479543836 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			return string.Format((IFormatProvider)null, "{{ groupingId = {0}, domain = {1} }}", new object[] { first?.ToString(), second?.ToString() });
		}
	}
	/// <summary>
	/// Same pair shape, ordered groupingId then groupable.
	/// </summary>
	internal sealed class FormScopeDirectoryManager<T0, T1>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 first;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 second;

		public T0 groupingId
		{
			get
			{
				return first;
			}
		}

		public T1 groupable
		{
			get
			{
				return second;
			}
		}

		[DebuggerHidden]
		public FormScopeDirectoryManager(T0 first, T1 second)
		{
			this.first = first;
			this.second = second;
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			FormScopeDirectoryManager<T0, T1> formScopeDirectoryManager = value as FormScopeDirectoryManager<T0, T1>;
			if (formScopeDirectoryManager != null && EqualityComparer<T0>.Default.Equals(first, formScopeDirectoryManager.first))
			{
				return EqualityComparer<T1>.Default.Equals(second, formScopeDirectoryManager.second);
			}
			return false;
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			return (unchecked(-1944608649 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			return string.Format((IFormatProvider)null, "{{ groupingId = {0}, groupable = {1} }}", new object[] { first?.ToString(), second?.ToString() });
		}
	}
	/// <summary>
	/// Same pair shape, exposing component and formatLabel.
	/// </summary>
	internal sealed class BitmapEditorDirectoryManager<T0, T1>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 first;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 second;

		public T0 component
		{
			get
			{
				return first;
			}
		}

		public T1 formatLabel
		{
			get
			{
				return second;
			}
		}

		[DebuggerHidden]
		public BitmapEditorDirectoryManager(T0 first, T1 second)
		{
			this.first = first;
			this.second = second;
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			BitmapEditorDirectoryManager<T0, T1> bitmapEditorDirectoryManager = value as BitmapEditorDirectoryManager<T0, T1>;
			if (bitmapEditorDirectoryManager != null && EqualityComparer<T0>.Default.Equals(first, bitmapEditorDirectoryManager.first))
			{
				return EqualityComparer<T1>.Default.Equals(second, bitmapEditorDirectoryManager.second);
			}
			return false;
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			return (unchecked(-1311562358 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			return string.Format((IFormatProvider)null, "{{ component = {0}, formatLabel = {1} }}", new object[] { first?.ToString(), second?.ToString() });
		}
	}
	/// <summary>
	/// Same pair shape, exposing pair and mappedAddress. The first value can itself be another pair
	/// object.
	/// </summary>
	internal sealed class NodeTypeDirectoryManager<T0, T1>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 first;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 second;

		public T0 pair
		{
			get
			{
				return first;
			}
		}

		public T1 mappedAddress
		{
			get
			{
				return second;
			}
		}

		[DebuggerHidden]
		public NodeTypeDirectoryManager(T0 first, T1 second)
		{
			this.first = first;
			this.second = second;
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			NodeTypeDirectoryManager<T0, T1> nodeTypeDirectoryManager = value as NodeTypeDirectoryManager<T0, T1>;
			if (nodeTypeDirectoryManager != null && EqualityComparer<T0>.Default.Equals(first, nodeTypeDirectoryManager.first))
			{
				return EqualityComparer<T1>.Default.Equals(second, nodeTypeDirectoryManager.second);
			}
			return false;
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			return (unchecked(-1041083611 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			return string.Format((IFormatProvider)null, "{{ pair = {0}, mappedAddress = {1} }}", new object[] { first?.ToString(), second?.ToString() });
		}
	}
	/// <summary>
	/// Same pair shape, except the first value is read through the method bz() rather than a
	/// property.
	/// </summary>
	internal sealed class ReferenceAttributeDirectoryManager<T0, T1>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 first;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 second;

		/// <summary>
		/// Returns the stored first value on every call, with no side effects.
		/// </summary>
		public T0 bz()
		{
			return first;
		}

		public T1 reverseMappedAddress
		{
			get
			{
				return second;
			}
		}

		[DebuggerHidden]
		public ReferenceAttributeDirectoryManager(T0 first, T1 second)
		{
			this.first = first;
			this.second = second;
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			ReferenceAttributeDirectoryManager<T0, T1> referenceAttributeDirectoryManager = value as ReferenceAttributeDirectoryManager<T0, T1>;
			if (referenceAttributeDirectoryManager != null && EqualityComparer<T0>.Default.Equals(first, referenceAttributeDirectoryManager.first))
			{
				return EqualityComparer<T1>.Default.Equals(second, referenceAttributeDirectoryManager.second);
			}
			return false;
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			return (unchecked(-1605070860 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
		}

		/// <summary>
		/// The printed label for the first value differs from its accessor bz(), so the output does
		/// not match member names.
		/// </summary>
		[DebuggerHidden]
		public override string ToString()
		{
			return string.Format((IFormatProvider)null, "{{ <>h__TransparentIdentifier0 = {0}, reverseMappedAddress = {1} }}", new object[] { first?.ToString(), second?.ToString() });
		}
	}
	/// <summary>
	/// Same pair shape, exposing orderedComponentSet and io.
	/// </summary>
	internal sealed class MemoryConverterDirectoryManager<T0, T1>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 first;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 second;

		public T0 orderedComponentSet
		{
			get
			{
				return first;
			}
		}

		public T1 io
		{
			get
			{
				return second;
			}
		}

		[DebuggerHidden]
		public MemoryConverterDirectoryManager(T0 first, T1 second)
		{
			this.first = first;
			this.second = second;
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			MemoryConverterDirectoryManager<T0, T1> memoryConverterDirectoryManager = value as MemoryConverterDirectoryManager<T0, T1>;
			if (memoryConverterDirectoryManager != null && EqualityComparer<T0>.Default.Equals(first, memoryConverterDirectoryManager.first))
			{
				return EqualityComparer<T1>.Default.Equals(second, memoryConverterDirectoryManager.second);
			}
			return false;
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			return (unchecked(-268448422 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			return string.Format((IFormatProvider)null, "{{ orderedComponentSet = {0}, io = {1} }}", new object[] { first?.ToString(), second?.ToString() });
		}
	}
	/// <summary>
	/// Same pair shape, exposing registeredHostId and snapshottedHost.
	/// </summary>
	internal sealed class EditorAttributeDirectoryManager<T0, T1>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 first;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 second;

		public T0 registeredHostId
		{
			get
			{
				return first;
			}
		}

		public T1 snapshottedHost
		{
			get
			{
				return second;
			}
		}

		[DebuggerHidden]
		public EditorAttributeDirectoryManager(T0 first, T1 second)
		{
			this.first = first;
			this.second = second;
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			EditorAttributeDirectoryManager<T0, T1> editorAttributeDirectoryManager = value as EditorAttributeDirectoryManager<T0, T1>;
			if (editorAttributeDirectoryManager != null && EqualityComparer<T0>.Default.Equals(first, editorAttributeDirectoryManager.first))
			{
				return EqualityComparer<T1>.Default.Equals(second, editorAttributeDirectoryManager.second);
			}
			return false;
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			return (unchecked(-1483453944 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			return string.Format((IFormatProvider)null, "{{ registeredHostId = {0}, snapshottedHost = {1} }}", new object[] { first?.ToString(), second?.ToString() });
		}
	}
	/// <summary>
	/// Same pair shape. isValid has type T1 like any second value; nothing restricts it to bool.
	/// </summary>
	internal sealed class ComponentSetDirectoryManager<T0, T1>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 first;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 second;

		public T0 sequenceNumber
		{
			get
			{
				return first;
			}
		}

		public T1 isValid
		{
			get
			{
				return second;
			}
		}

		[DebuggerHidden]
		public ComponentSetDirectoryManager(T0 first, T1 second)
		{
			this.first = first;
			this.second = second;
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			ComponentSetDirectoryManager<T0, T1> componentSetDirectoryManager = value as ComponentSetDirectoryManager<T0, T1>;
			if (componentSetDirectoryManager != null && EqualityComparer<T0>.Default.Equals(first, componentSetDirectoryManager.first))
			{
				return EqualityComparer<T1>.Default.Equals(second, componentSetDirectoryManager.second);
			}
			return false;
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			return (unchecked(355390036 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			return string.Format((IFormatProvider)null, "{{ sequenceNumber = {0}, isValid = {1} }}", new object[] { first?.ToString(), second?.ToString() });
		}
	}
	/// <summary>
	/// Resolves aliasing for every domain of one table through one alias resolver. Both are held
	/// until disposal.
	/// </summary>
	internal sealed class PackageTreeDirectoryManager : DisposableObject
	{
		private NetTable netTable;

		private DeviceHelperDirectoryManager aliasResolver;

		/// <summary>
		/// Holds the domains that some alias in the table resolved to. ResolveAliasing fills it and
		/// ClearUnresolvedAliasedDomains reads it. It is only cleared in Dispose, so a domain
		/// resolved in an earlier run still counts as resolved in a later run. Membership uses
		/// Domain's own equality.
		/// </summary>
		private HashSet<Domain> resolvedDomains = new HashSet<Domain>();

		public PackageTreeDirectoryManager(NetTable netTable, DeviceHelperDirectoryManager aliasResolver)
		{
			this.netTable = netTable;
			this.aliasResolver = aliasResolver;
		}

		/// <summary>
		/// Points the domain back at its own address with NoAlias in both other slots, which drops
		/// any alias link it had.
		/// </summary>
		private static void ClearAliasing(Domain domain)
		{
			domain.UpdateAliasingConfiguration(new AliasingConfiguration(domain.Address, Domain.NoAlias, Domain.NoAlias));
		}

		/// <summary>
		/// The resolution pass must finish before the cleanup pass. Cleanup reads resolvedDomains,
		/// and if it ran early it would reset targets that a later domain in the table was about to
		/// resolve.
		/// </summary>
		public void AllocateOptionsAndReplaceDomain()
		{
			foreach (Domain domain in netTable.AllDomains)
			{
				ResolveAliasing(domain);
			}
			ClearUnresolvedAliasedDomains();
		}

		/// <summary>
		/// Skips domains with no alias. Otherwise the resolver finds the target for the alias
		/// address and reports through the out flag which way the link is kept.
		/// </summary>
		private void ResolveAliasing(Domain domain)
		{
			PRIRORA.SolraLor.Address aliasing = domain.Aliasing;
			if (aliasing == Domain.NoAlias)
			{
				return;
			}
			bool flag;
			// When flag is true, the target's configuration is rewritten to carry this domain's
			// address in its second slot. When false, this domain calls CopyDriveAndReplaceDomain
			// with the target and true.
			Domain aliasedDomain = aliasResolver.OpenVectorAndReplaceDomain(aliasing, out flag);
			// No target found: this domain's alias link is cleared, and nothing is recorded, so
			// the cleanup pass may also reset whatever domain was marked as aliased by it.
			if (aliasedDomain == null)
			{
				ClearAliasing(domain);
				return;
			}
			if (flag)
			{
				aliasedDomain.UpdateAliasingConfiguration(new AliasingConfiguration(aliasedDomain.Address, domain.Address, Domain.NoAlias));
			}
			else
			{
				domain.CopyDriveAndReplaceDomain(aliasedDomain, true);
			}
			// Both success branches record the target, so the cleanup pass leaves its aliasing
			// alone. Recording the same target twice has no further effect.
			resolvedDomains.Add(aliasedDomain);
		}

		private void ClearUnresolvedAliasedDomains()
		{
			// The query is deferred and evaluated while iterating. It picks domains whose
			// AliasedBy is not NoAlias and that are absent from resolvedDomains. Example: if
			// domain A is marked aliased-by, but the only domain naming A got null from the
			// resolver, then A is not in the set and is reset here.
			foreach (Domain item in from d in netTable.AllDomains
				where d.AliasedBy != Domain.NoAlias
				where IsNotResolved(d)
				select d)
			{
				// Same reset that ClearAliasing performs.
				item.UpdateAliasingConfiguration(new AliasingConfiguration(item.Address, Domain.NoAlias, Domain.NoAlias));
			}
		}

		/// <summary>
		/// Standard dispose pattern. Managed state is released only when called for managed
		/// disposal.
		/// </summary>
		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				if (canDisposeManagedResources)
				{
					// After this, AllocateOptionsAndReplaceDomain cannot run again, because
					// netTable is null and its loop would throw NullReferenceException.
					resolvedDomains.Clear();
					aliasResolver = null;
					netTable = null;
				}
			}
			finally
			{
				// The finally block ensures base disposal still runs if the clearing above throws.
				base.Dispose(canDisposeManagedResources);
			}
		}

		private bool IsNotResolved(Domain domain)
		{
			return !resolvedDomains.Contains(domain);
		}
	}
	/// <summary>
	/// Base for types implementing IGeneratesIntUids explicitly. The member is reachable only
	/// through an interface-typed reference, and it throws NotSupportedException for any set of
	/// existing ids.
	/// </summary>
	internal abstract class QueueDirectoryManager : IGeneratesIntUids
	{
		protected QueueDirectoryManager()
		{
		}

		int IGeneratesIntUids.GenerateNext(HashSet<int> existingUids)
		{
			throw new NotSupportedException();
		}
	}
	internal abstract class NodeTreeDirectoryManager : INameable
	{
		/// <summary>
		/// Always reads as the empty string, never null. The setter discards its value, so
		/// assigning a name has no visible effect and nothing here raises NameChanged.
		/// </summary>
		public string Name
		{
			get
			{
				return string.Empty;
			}
			set
			{
			}
		}

		/// <summary>
		/// Left abstract, so each derived class supplies its own add and remove handling.
		/// </summary>
		public abstract event EventHandler<NameChangedEventArgs> NameChanged;

		protected NodeTreeDirectoryManager()
		{
		}
	}
	internal abstract class PartitionTreeDirectoryManager : IProvidesFormatLabellers
	{
		protected PartitionTreeDirectoryManager()
		{
		}

		/// <summary>
		/// Throws NotSupportedException for every formatId.
		/// </summary>
		ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId formatId)
		{
			throw new NotSupportedException();
		}
	}
	/// <summary>
	/// Snapshot base where only LoadSnapshot is implemented here. The snapshot getter, change flag,
	/// clearing and reset are all left to derived classes.
	/// </summary>
	internal abstract class RegistryEditorDirectoryManager<TSnapshot> : ISnapshotable<TSnapshot>, ISnapshotable, IHasMutableData where TSnapshot : class
	{
		public abstract TSnapshot CurrentSnapshot
		{
			get;
		}

		public abstract bool DataChanged
		{
			get;
		}

		protected RegistryEditorDirectoryManager()
		{
		}

		/// <summary>
		/// Returns false for any snapshot, null included, without reading it or changing any state.
		/// </summary>
		public bool LoadSnapshot(TSnapshot snapshot)
		{
			return false;
		}

		public abstract void ClearSnapshotableData();

		public abstract void ResetDataChanged();
	}
	internal abstract class VectorFactoryDirectoryManager : ILabelsFormat
	{
		/// <summary>
		/// Returns the empty string, never null.
		/// </summary>
		public string FormatLabel
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Each read allocates a new zero-length array, so callers never share an instance.
		/// ComponentFullLabels behaves the same way.
		/// </summary>
		public string[] ComponentLabels
		{
			get
			{
				return new string[0];
			}
		}

		public string[] ComponentFullLabels
		{
			get
			{
				return new string[0];
			}
		}

		protected VectorFactoryDirectoryManager()
		{
		}
	}
	internal static class MemoryOptionsDirectoryManager
	{
		/// <summary>
		/// Extension on NetTable that yields hosts implementing IGroupable whose GroupingID is
		/// present and set. OfType skips null entries and hosts of other types.
		/// </summary>
		public static IEnumerable<PRIRORA.SolraLor.Groups.IGroupable> AttachComponent(this PRIRORA.SolraLor.NetTable hosts)
		{
			try
			{
				// The query is deferred. The catches cover only a null table or a null Hosts at
				// creation time; exceptions thrown later, while the caller enumerates, are not
				// caught here.
				return from o in hosts.Hosts.OfType<PRIRORA.SolraLor.Groups.IGroupable>()
					where IsGrouped(o)
					select o;
			}
			catch (ArgumentNullException)
			{
				// Both catch blocks signal through PriroraAssert and then return null rather than an
				// empty sequence, so callers can receive null.
				PriroraAssert.Assert(false);
				return null;
			}
			catch (NullReferenceException)
			{
				PriroraAssert.Assert(false);
				return null;
			}
		}

		/// <summary>
		/// A missing GroupingID counts as not grouped. Otherwise its IsSet flag decides.
		/// </summary>
		private static bool IsGrouped(PRIRORA.SolraLor.Groups.IGroupable groupable)
		{
			PRIRORA.SolraLor.Groups.GroupingID groupingID = groupable.GroupingID;
			if (groupingID != null)
			{
				return groupingID.IsSet;
			}
			return false;
		}

		/// <summary>
		/// Forwards to GenerateComponentAndReplaceDomain with a selector that returns each
		/// container's SubDomains. ioStyle defaults to the type's default value and points defaults
		/// to Signals.None.
		/// </summary>
		public static PRIRORA.SolraLor.Domains.Domain[] ReplaceDomain(this PRIRORA.SolraLor.NetTable hosts, PRIRORA.SolraLor.Address address, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle = default(PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle), PRIRORA.SolraLor.Signals points = PRIRORA.SolraLor.Signals.None)
		{
			return hosts.GenerateComponentAndReplaceDomain(address, (PRIRORA.SolraLor.Domains.IContainsDomains domain) => domain.SubDomains, ioStyle, points);
		}

		/// <summary>
		/// Identical to ReplaceDomain, except the selector calls GetNestedDomains() instead of
		/// reading SubDomains.
		/// </summary>
		public static PRIRORA.SolraLor.Domains.Domain[] ConnectToolbox(this PRIRORA.SolraLor.NetTable hosts, PRIRORA.SolraLor.Address address, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle = default(PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle), PRIRORA.SolraLor.Signals points = PRIRORA.SolraLor.Signals.None)
		{
			return hosts.GenerateComponentAndReplaceDomain(address, (PRIRORA.SolraLor.Domains.IContainsDomains domain) => domain.GetNestedDomains(), ioStyle, points);
		}
	}
}
