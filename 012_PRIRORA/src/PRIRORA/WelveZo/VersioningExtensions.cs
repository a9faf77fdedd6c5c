using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo
{
	/*
	 * We have a set of extension methods that test whether an enum entry or a class, nested class, method, or
	 * field is present in a given version of the compliance API. In addition, there's a means to retrieve a
	 * complete history of versioned items on a given item - as an VersionedActionHistory linked list.
	 * 
	 * Extension methods must be provided for all types of versioned items. At this time, enum entries, class types, and
	 * anything with a system MemberInfo - like class, method or field - or an enum type.
	 */
	public static class VersioningExtensions
	{
		#region Extension methods
		/// <summary>
		/// Determines whether the enum entry identified in this enum entry is present in a given version ("today")
		/// </summary>
		/// <typeparam name="TEnum">Enumerated type for the enum entry (to avoid knowing the type of enum)</typeparam>
		/// <param name="enumEntry">The enum entry to check</param>
		/// <param name="version">Version to check. This version is identified as "today", so if the addition action has the same version as today, it return true, and if the deprecation action has the same version as today, it returns false.</param>
		/// <returns>null if no actions exist on the item, else a bool</returns>
		public static bool? IsPresentInVersion<TEnum>(this TEnum enumEntry, Version version)
			where TEnum : struct
		{
			// The struct constraint alone admits any value type, so the enum requirement is only
			// checked here.
			PriroraAssert.Assert(typeof(TEnum).IsEnum);

			// A fresh history is built on every call, so each check reflects over the attributes
			// again.
			return new VersionedActionHistory(enumEntry.GetVersionedActions()).ResolveVersion(version);
		}

		/// <summary>
		/// Determines whether the class type identified in this reflected type is present in a given version ("today").
		/// </summary>
		/// <param name="type">Reflected type to check - represents a class</param>
		/// <param name="version">Version to check. This version is identified as "today", so if the addition action has the same version as today, it return true, and if the deprecation action has the same version as today, it returns false.</param>
		/// <returns>null if no versioning actions exist on the item, else a bool</returns>
		public static bool? IsPresentInVersion(this Type type, Version version)
		{
			PriroraAssert.Assert(type != null);

			return new VersionedActionHistory(type.GetVersionedActions()).ResolveVersion(version);
		}

		/// <summary>
		/// Determines whether the member identified in this reflected object is present in a given version ("today")
		/// </summary>
		/// <param name="memberInfo">Reflected object to check.</param>
		/// <param name="version">Version to check. This version is identified as "today", so if the addition action has the same version as today, it return true, and if the deprecation action has the same version as today, it returns false.</param>
		/// <returns>null if no versioning actions exist on the item, else a bool</returns>
		public static bool? IsPresentInVersion(this MemberInfo memberInfo, Version version)
		{
			PriroraAssert.Assert(memberInfo != null);

			return new VersionedActionHistory(memberInfo.GetVersionedActions()).ResolveVersion(version);
		}
		#endregion

		#region Support methods
		/// <summary>
		/// Gets all the histories, keyed by enum entry. The enum entry is the first history in each entry value.
		/// </summary>
		/// <typeparam name="TEnum">Type of enum to test. This is not an HQ Enum type by itself.</typeparam>
		/// <returns>A dictionary of histories, with the enum entry as the head history in each key's value.</returns>
		public static Dictionary<TEnum, VersionedActionHistory> GetVersionedActionHistories<TEnum>()
			where TEnum : struct
		{
			// Builds one history per defined enum value, each combining the type-level markings
			// with that entry's own.
			PriroraAssert.Assert(typeof(TEnum).IsEnum);

			// Step 1. Pull all version-relevant items, including enum type that tests the entries
			var typeHistories = typeof(TEnum).GetVersionedActions().ToArray();

			// Step 2. Pull all enum entries
			var enumEntries = Enum.GetValues(typeof(TEnum)).Cast<TEnum>().Distinct();

			// Step 3. Correlate the two together into a single history
			return enumEntries.ToDictionary(
				key => key,
				key => new VersionedActionHistory(typeHistories.Concat(key.GetType()
										.GetField(key.ToString())
										.GetCustomAttributes(typeof(VersionActionAttribute), false)
										.Cast<VersionActionAttribute>())));
		}

		/// <summary>
		/// Pulls all the knowledge about a given enum entry's adds and deprecates and sub-deprecates, and surfaces them
		/// to a history linked list - so we can analyze in one go.
		/// </summary>
		/// <typeparam name="TEnum">Type to inspect. This is not an HQ Enum by itself.</typeparam>
		/// <param name="enumEntry">The enum entry being looked at for the addition/deprecation.</param>
		/// <returns>The list of addition and deprecations for the enum entry.</returns>
		public static IEnumerable<ISpecifiesVersionedAction> GetVersionedActions<TEnum>(this TEnum enumEntry)
			where TEnum : struct
		{
			// Yields the markings of the enum type and its enclosing types first, then those on
			// the entry's own field; the history does not depend on this order.
			PriroraAssert.Assert(typeof(TEnum).IsEnum);

			foreach (var versionActionAttribute in enumEntry.GetType().GetVersionedActions())
			{
				yield return versionActionAttribute;
			}

			// get the history from the actual entry
			foreach (var versionActionAttribute in enumEntry.GetType()
									.GetField(enumEntry.ToString())
									.GetCustomAttributes(typeof(VersionActionAttribute), false)
									.Cast<VersionActionAttribute>())
			{
				yield return versionActionAttribute;
			}
		}

		/// <summary>
		/// Pulls versioned actions for this type and all those that contain it - recursively, since a nested type should
		/// have all versioned actions for all those that contain it.
		/// </summary>
		/// <param name="type">Type to inspect</param>
		/// <returns>An array of all versioned actions relevant to the type</returns>
		private static IEnumerable<VersionActionAttribute> GetVersionedActions(this Type type)
		{
			PriroraAssert.Assert(type != null);
			// Recurses outward, so the outermost enclosing type's actions come first and each
			// nesting level adds its own.
			if (type.IsNested)
			{
				foreach (var versionActionAttribute in type.DeclaringType.GetVersionedActions())
				{
					yield return versionActionAttribute;
				}
			}

			// get the history for the entries
			foreach (var versionActionAttribute in type.GetAttributes<VersionActionAttribute>())
			{
				yield return versionActionAttribute;
			}
		}

		/// <summary>
		/// Gets all version-sensitive items for a given type - the class and all enclosing classes
		/// </summary>
		/// <param name="memberInfo">Member to check, this represents a method, global, or field</param>
		/// <returns>Array of all history data on the item</returns>
		private static IEnumerable<VersionActionAttribute> GetVersionedActions(this MemberInfo memberInfo)
		{
			PriroraAssert.Assert(memberInfo != null);

			// DeclaringType is null for a global module member, which the recursive call would
			// reject.
			foreach (var versionActionAttribute in memberInfo.DeclaringType.GetVersionedActions())
			{
				yield return versionActionAttribute;
			}

			// This overload inherits attributes, unlike the enum field lookup, which passes false.
			foreach (var versionActionAttribute in memberInfo.GetCustomAttributes(typeof(VersionActionAttribute)).Cast<VersionActionAttribute>())
			{
				yield return versionActionAttribute;
			}
		}
		#endregion
	}
}
