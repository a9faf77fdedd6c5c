using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
	/// <summary>
	/// Swaps function groups according to the enum value displayed by a function
	/// </summary>
	public class EnumDrivenGroupSwapper<TEnum> where TEnum : struct
	{
		#region ParentTypes
		/// <summary>
		/// The groups to swap in for one enum value
		/// </summary>
		public class FunctionDetails
		{
			/// <summary>
			/// A null value marks the entry used when no enum value matches.
			/// </summary>
			private readonly TEnum? enumValue;
			/// <summary>
			/// One group name per swap point, in the same order as the swap points passed to the
			/// swapper.
			/// </summary>
			private readonly string[] newContainedGroupName;
			/// <summary>
			/// Entries may be null; a null specifier means the new group uses the parent group's
			/// specifier.
			/// </summary>
			private readonly FunctionGroupSpecifier[] groupSpecifiers;

			/// <summary>
			/// Single swap point form; a null specifier becomes an array holding one null entry.
			/// </summary>
			public FunctionDetails(
				TEnum? enumValue,
				string newContainedGroupName,
				FunctionGroupSpecifier groupSpecifier = null)
				: this(enumValue, new[] { newContainedGroupName }, new[] { groupSpecifier }) { }

			/// <summary>
			/// If no specifiers are given, an array of nulls the same length as the names is made,
			/// so every swap point inherits its parent's specifier.
			/// </summary>
			public FunctionDetails(
				TEnum? enumValue,
				string[] newContainedGroupNames,
				FunctionGroupSpecifier[] groupSpecifiers = null)
			{
				// The arrays are stored as passed, not copied.
				this.enumValue = enumValue;
				newContainedGroupName = newContainedGroupNames;
				this.groupSpecifiers = groupSpecifiers
					?? Enumerable.Repeat(default(FunctionGroupSpecifier), newContainedGroupNames.Length).ToArray();
			}

			/// <summary>
			/// Null identifies the default entry.
			/// </summary>
			public TEnum? EnumValue => enumValue;

			/// <summary>
			/// Must have at least as many entries as there are swap points, because the swapper
			/// indexes it by swap point position.
			/// </summary>
			public string[] NewContainedGroupNames => newContainedGroupName;

			/// <summary>
			/// Same length rule as NewContainedGroupNames.
			/// </summary>
			public FunctionGroupSpecifier[] GroupSpecifiers => groupSpecifiers;
		}
		#endregion ParentTypes

		/// <summary>
		/// The swapper used when no enum value matches
		/// </summary>
		private readonly FunctionGroupSwapper defaultSwapper;

		/// <summary>
		/// The swappers by enum value
		/// </summary>
		private readonly Dictionary<TEnum, FunctionGroupSwapper> swappersByValue = new Dictionary<TEnum, FunctionGroupSwapper>();

		#region constructors
		/// <summary>
		/// Create a swapper driven by the enum value of a function
		/// </summary>
		/// <param name="functionId">The FunctionId used by the input of this function</param>
		/// <param name="controlNameSuffix">The name suffix to append to the function name</param>
		/// <param name="parentGroupName">The FunctionGroup containing this action</param>
		/// <param name="swapPoint">The function that will be switched by each change</param>
		/// <param name="parentGroupSpecifiers">The specifiers of the parent groups</param>
		/// <param name="functionDetails">The groups to swap in for each enum value</param>
		public EnumDrivenGroupSwapper(
			NetworkFunctionId functionId,
			string controlNameSuffix,
			string parentGroupName,
			string swapPoint,
			FunctionGroupSpecifier[] parentGroupSpecifiers,
			FunctionDetails[] functionDetails)
			: this(functionId, controlNameSuffix, new[] { parentGroupName }, new[] { swapPoint }, parentGroupSpecifiers, functionDetails) { }

		/// <summary>
		/// Only warnings and above are traced from this source by default.
		/// </summary>
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("EnumDrivenGroupSwapper", SourceLevels.Warning);
		/// <summary>
		/// Create a swapper driven by the enum value of a function
		/// </summary>
		/// <param name="functionId">The FunctionId used by the input of this function</param>
		/// <param name="controlNameSuffix">The name suffix to append to the function name</param>
		/// <param name="parentGroupNames">The set of FunctionGroups containing this action</param>
		/// <param name="swapPoints">The function of each FunctionGroup to replace</param>
		/// <param name="parentGroupSpecifiers">The specifiers of the parent groups</param>
		/// <param name="functionDetails">The groups to swap in for each enum value</param>
		public EnumDrivenGroupSwapper(
			NetworkFunctionId functionId,
			string controlNameSuffix,
			string[] parentGroupNames,
			string[] swapPoints,
			FunctionGroupSpecifier[] parentGroupSpecifiers,
			FunctionDetails[] functionDetails)
		{
			// Copy the details so that a default entry can be added
			List<FunctionDetails> allDetails = functionDetails.ToList();

			// The number of swap points
			int count = swapPoints.Length;

			// Ensure that there is an entry for a null enum value
			if (!functionDetails.Any(x => x.EnumValue == null))
			{
				// With no explicit null entry, the default swaps the blank group into every swap
				// point, so an unmatched value empties them.
				FunctionGroupId defaultId = FunctionGroup.BlankFunctionGroupId;
				allDetails
					.Add(
						new FunctionDetails(
							default(TEnum?),
							Enumerable.Repeat(defaultId.Name, count).ToArray(),
							Enumerable.Repeat(new FunctionGroupSpecifier(defaultId.Regularity, defaultId.Regular, defaultId.Index), count).ToArray()));
			}

			// Create a group swapper for each entry
			foreach (FunctionDetails details in allDetails)
			{
				// One swapper per enum value; a later entry with the same enum value overwrites
				// the earlier one in the dictionary.
				var function = new FunctionGroupSwapper();
				// Register the function based on it's enum value (NULL => default)
				if (details.EnumValue != null)
					swappersByValue[details.EnumValue.Value] = function;
				else
					// Assign the Null function
					defaultSwapper = function;

				// parentGroupNames is indexed by swap point as well, so it must be at least as
				// long as swapPoints.
				for (int index = 0; index < count; index++)
				{
					// Each parent specifier produces one pair, so a swap point is replaced in
					// every parent group variant.
					string parentGroupName = parentGroupNames[index];

					// Extract the connection information
					string swapPoint = swapPoints[index];
					// Throws if this entry lists fewer group names than there are swap points.
					string newGroupName = details.NewContainedGroupNames[index];
					// A null here makes the new group take the parent's specifier.
					FunctionGroupSpecifier groupSpecifier = details.GroupSpecifiers[index];
					// Add the group pairs for all parent FunctionGroups
					function
						.AddGroups(
							swapPoint,
							parentGroupSpecifiers.Select(
								parentSpecifier => new FunctionGroupSwapper.SwapFunctionGroupIdPair(
									parentSpecifier.ToFunctionGroupId(parentGroupName),
									(groupSpecifier ?? parentSpecifier).ToFunctionGroupId(newGroupName)))
					);
				}
			}

			// Assert that there is a default swapper
			PriroraAssert.Assert(defaultSwapper != null);

			// The control takes the function id's regularity, regular and index; its name is the
			// function name with the suffix appended.
			var control = new SwapperControl(functionId.Name + controlNameSuffix, functionId.Regularity, functionId.Regular, functionId.Index, this);
			Assigner.TheAssigner.AssignById(control, functionId, functionId.Location);
		}

		// Swap in the groups for the enum value, or the default groups
		private void SelectGroups(TEnum? enumValue)
		{
			// A value with no registered swapper, and a null value, both fall through to the
			// default.
			FunctionGroupSwapper function = null;
			// TryGetValue leaves function null when no entry matches.
			if (enumValue.HasValue)
				swappersByValue.TryGetValue(enumValue.Value, out function);

			// defaultSwapper is always set by the constructor, so this never leaves function null.
			function = function ?? defaultSwapper;

			// Every change swaps something in, so an unknown value still clears the previous
			// selection.
			function.Swap();
		}

		/// <summary>
		/// Assigner control that swaps the groups when the displayed value changes
		/// </summary>
		private class SwapperControl: AssignerControl
		{
			/// <summary>
			/// The swapper to drive
			/// </summary>
			private readonly EnumDrivenGroupSwapper<TEnum> owner;

			/// <summary>
			/// The EventArgs provided by Prepare
			/// </summary>
            private PrepareEventArgs lastPrepare; // Assigned as part of normal call-back

			/// <summary>
			/// The owner is needed so Display and Prepare can drive the swapper's private
			/// SelectGroups.
			/// </summary>
			public SwapperControl(
				string name,
				AssignerRegularity regularity,
				int regular,
				int index,
				EnumDrivenGroupSwapper<TEnum> owner)
				: base(name, regularity, regular, index)
			{
				// Store the owning swapper
				this.owner = owner;
			}

			// Select the groups for the displayed value
			public override void Display(ValueEventArgs e)
			{
				// Only when the output is valid
                var prepare = lastPrepare;
                // Before any Prepare has been received, displayed values are ignored.
                if (prepare != null && prepare.OutputValid == OutputValidity.OutputValid)
				{
					// Select a match if available
					if (e is EnumValueEventArgs<TEnum> value)
						owner.SelectGroups(value.EnumValue);
					else
					{
						// Unexpected value types are logged, then handled as if no value matched.
						trace.TraceEvent(TraceEventType.Error, "Received unsupported ValueEventArgs of type " + e.GetType());
						// The default groups are selected so the swap points are not left on a
						// stale selection.
						owner.SelectGroups(default(TEnum?));
					}
				}
			}

			//	Intercept the preparation
			public override void Prepare(PrepareEventArgs e)
			{
				// Kept so Display can check output validity; it is read once into a local there.
				lastPrepare = e;

				// Revert to the default groups when the output is not valid
				if (lastPrepare.OutputValid != OutputValidity.OutputValid)
					owner.SelectGroups(default(TEnum?));
			}
		}
		#endregion constructors
	}
}
