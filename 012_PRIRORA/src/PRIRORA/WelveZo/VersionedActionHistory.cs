using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo
{
	/// <summary>
	/// Used to store versioning history of conformance-relevant items.
	/// </summary>
	/// <remarks>
	///* retains the head addition (if any) and tail deprecation versions (if any) for an conformance-relevant item (like an
	/// enum entry or class member).
	/// * selects the most appropriate of several versioned actions (in cases where a conformance-relevant item has several markings)
	/// </remarks>
	public sealed class VersionedActionHistory : IDisposable
	{
		#region Constructor(s)
		/// <summary>
		/// Builds the history from all markings on one item; an item with no markings, or with only
		/// deprecations, ends up empty, and the deprecation is then never looked at.
		/// </summary>
		public VersionedActionHistory(IEnumerable<ISpecifiesVersionedAction> versionedActions)
		{
			PriroraAssert.Assert(versionedActions != null);

			// cache these attributes, we run a LOT of verification
			var versionedActionsArray = versionedActions.ToArray();

			// Addition is resolved first because an empty history returns before the deprecation
			// lookup and the ordering check.
			AdditionAction = GetAdditionAction(versionedActionsArray);
			if (AdditionAction == null)
			{
				IsEmpty = true;
				return;
			}

			// The deprecation must be strictly later than the addition, e.g. added 1.2 and
			// deprecated 1.2 throws, while deprecated 1.3 is accepted.
			DeprecationAction = GetDeprecationAction(versionedActionsArray);
			if (DeprecationAction != null
				&& DeprecationAction.Version.CompareTo(AdditionAction.Version) <= 0)
			{
				throw new ArgumentException(
					"Provided actions indicate that deprecation occurred before or at the same time as addition",
					nameof(versionedActions));
			}
		}
		#endregion

		#region Other methods
		/// <summary>
		/// Picks the latest addition, so a nested member added at 2.0 inside a class added at 1.0
		/// counts as added at 2.0.
		/// </summary>
		private static ISpecifiesVersionedAction GetAdditionAction(ISpecifiesVersionedAction[] versionedActions)
		{
			PriroraAssert.Assert(versionedActions != null);
			if (versionedActions.Length == 0)
			{
				return null;
			}

			// Null when no entry is an addition, even though the array is not empty.
			return versionedActions
					.Where(idx => idx.Action == VersionedAction.Add)
					.OrderByDescending(idx => idx.Version)
					.FirstOrDefault();
		}

		/// <summary>
		/// Picks the earliest deprecation, so an enclosing class retired at 3.0 retires every
		/// member under it, even one marked as retired later.
		/// </summary>
		private static ISpecifiesVersionedAction GetDeprecationAction(ISpecifiesVersionedAction[] versionedActions)
		{
			PriroraAssert.Assert(versionedActions != null);
			return
				versionedActions
					.Where(idx => idx.Action == VersionedAction.Deprecate)
					.OrderBy(idx => idx.Version)
					.FirstOrDefault();
		}
		#endregion

		#region Other properties
		/// <summary>
		/// Indicates whether this set of versioned actions is empty. This occurs if no actions are found on the item
		/// </summary>
		public bool IsEmpty { get; private set; }

		/// <summary>
		/// The addition action for the item being checked, or null if no addition action found on the item.
		/// </summary>
		public ISpecifiesVersionedAction AdditionAction { get; private set; }

		/// <summary>
		/// The deprecation action for the item being checked, or null if no deprecation action found on the item.
		/// </summary>
		public ISpecifiesVersionedAction DeprecationAction { get; private set; }
		#endregion

		#region Logic
		/// <summary>
		/// Determines whether the api identified by this set of versioned actions (same item) is present in a given version ("today").
		/// </summary>
		/// <param name="version">Version to check. This version is identified as "today", so if the addition action has the same version as today, it return true, and if the deprecation action has the same version as today, it returns false.</param>
		/// <returns>null if no versioning actions exist on the item, else a bool</returns>
		public bool? ResolveVersion(Version version)
		{
			// Empty means no addition was found, so AdditionAction is known to be non-null below.
			if (IsEmpty)
			{
				return null;
			}

			// The addition version counts as present: added 1.2 asked at 1.2 gives true, asked at
			// 1.1 gives false.
			if (AdditionAction.Version.CompareTo(version) > 0)
			{
				return false;
			}

			if (DeprecationAction == null)
			{
				return true;
			}

			// The deprecation version counts as absent: deprecated 2.0 asked at 1.9 gives true,
			// asked at 2.0 gives false.
			if (DeprecationAction.Version.CompareTo(version) > 0)
			{
				return true;
			}

			return false;
		}
		#endregion

		#region ToString()
		public override string ToString()
		{
			if (IsEmpty)
			{
				return "None";
			}

			var stringBuilder = new System.Text.StringBuilder();

			if (AdditionAction != null)
			{
				stringBuilder.Append(AdditionAction);
			}

			if (DeprecationAction != null)
			{
				stringBuilder.Append(", ").Append(DeprecationAction);
			}
			return stringBuilder.ToString();
		}
		#endregion

		#region Implements IDisposable
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Only clears the references; once disposed, calling ResolveVersion on a non-empty history
		/// would dereference a null addition.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				AdditionAction = null;
				DeprecationAction = null;
			}
		}
		#endregion
	}
}
