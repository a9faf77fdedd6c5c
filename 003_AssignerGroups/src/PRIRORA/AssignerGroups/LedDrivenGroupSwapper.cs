using System;
using System.Collections.Generic;
using System.Linq;
using AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Handles control of swapping function groups in and out based on the state of a function that
    /// turns on and off.
    /// </summary>
    /// <remarks>
    /// <para>Each swapper instance has a collection of function specifiers that change the function
    /// that will drive the swapping. Each one of thse is linked to to one or more group swap operations
    /// that make the switch.</para>
    /// <para>If a function detail has no function, then the swapper is tied just to the parent group, and
    /// swaps that group back when the LED functions are switched off.</para>
    /// </remarks>
    public class LedDrivenGroupSwapper
    {
        /// <summary>
        /// Captures one parent name, one new group name and an optional specifier, so that
        /// SelectPair can be passed straight to Select over all parent specifiers.
        /// </summary>
        class GroupPairSelector
        {
            public string parentGroupName;
            public FunctionGroupSpecifier newGroupSpecifier;
            public string newGroupName;

            /// <summary>
            /// Builds the old/new id pair for one parent specifier. The old id always comes from
            /// the parent specifier; the new id comes from the detail's own specifier when one was
            /// given, otherwise from the same parent specifier. With no own specifier, parent "A"
            /// and new name "B", the pair is (parent.ToFunctionGroupId("A"),
            /// parent.ToFunctionGroupId("B")).
            /// </summary>
            internal FunctionGroupSwapper.SwapFunctionGroupIdPair SelectPair(FunctionGroupSpecifier parentSpecifier) =>
                new FunctionGroupSwapper.SwapFunctionGroupIdPair(
                    parentSpecifier.ToFunctionGroupId(this.parentGroupName),
                    (newGroupSpecifier ?? parentSpecifier).ToFunctionGroupId(newGroupName));
        }

        /// <summary>
        /// Contains the details with which to construct a new function group swapping or selection control.
        /// </summary>
        public class FunctionDetails
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="FunctionDetails"/> class with the specified
            /// function to which to link the required group swap action, plus methods for deriving the replacement
            /// groups.
            /// </summary>
            /// <param name="functionId">The function identifier of the function on which the switch is based.</param>
            /// <param name="newContainedGroupName">The name to use for the new group that will contain the new function.</param>
            /// <param name="groupSpecifier">A function group specifier containing the function to which to link the swap operation.
            /// This may be null, provided that <paramref name="functionId"/> specifies the container of (already existing)
            /// functions to which to link the swap operation.</param>
            public FunctionDetails(NetworkFunctionId functionId, string newContainedGroupName, FunctionGroupSpecifier groupSpecifier = null) :
                this(functionId, new[] { newContainedGroupName }, new[] { groupSpecifier }) { }

            /// <summary>
            /// Initializes a new instance of the <see cref="FunctionDetails"/> class with the specified function
            /// group specifier to which to link the required group swap action, plus methods for deriving
            /// the replacement groups.
            /// </summary>
            /// <param name="functionId">The function identifier of the function on which the switch is based.</param>
            /// <param name="newContainedGroupNames">A collection of group names that will contain this function's
            /// legend switch after the group swap.</param>
            /// <param name="groupSpecifiers">The function group specifier containing the function that will
            /// initiate the group swap and a method to derive an equivalent function group Id in each of the
            /// new containing groups. If this is null, then the <paramref name="functionId"/> must refer
            /// to the function that is the container that will be swapped in and out</param>
            public FunctionDetails(NetworkFunctionId functionId, string[] newContainedGroupNames,
                FunctionGroupSpecifier[] groupSpecifiers = null)
            {
                // FunctionId may be null; the swapper then ties this detail to the parent group
                // through containerSwapper instead of to an LED.
                FunctionId = functionId;
                NewContainedGroupNames = newContainedGroupNames;
                // A null specifier array becomes one null per new group name, so indexing
                // GroupSpecifiers[i] in the swapper loop never fails on a missing array; each null
                // entry then falls back to the parent specifier in SelectPair.
                GroupSpecifiers = groupSpecifiers ??
                    Enumerable.Repeat((FunctionGroupSpecifier)null, newContainedGroupNames.Length).ToArray();
            }

            /// <summary>
            /// Gets the function identifier.
            /// </summary>
            /// <value>
            /// The function identifier.
            /// </value>
            public NetworkFunctionId FunctionId { get; }

            /// <summary>
            /// Gets an array of the function group specifiers.
            /// </summary>
            /// <value>Each FunctionGroupSpecifier instance paired with the new group name.</value>
            public FunctionGroupSpecifier[] GroupSpecifiers { get; }

            /// <summary>
            /// Gets the new group names, that will contain the function iff its legend is on.
            /// </summary>
            /// <value>The new containing group names</value>
            public string[] NewContainedGroupNames { get; }
        }

        /// <summary>
        /// Set only when a detail has no function id; with several such details the last one wins.
        /// It stays null when every detail has a function, and HandleLedSwitchOff then does
        /// nothing.
        /// </summary>
        private readonly FunctionGroupSwapper containerSwapper;
        /// <summary>
        /// One converter per detail that has a function id; HandleLedSwitchOff checks all of them,
        /// so a switch-off only swaps the container back when no LED in this set is still on.
        /// </summary>
        private readonly List<LedConverter> ledConverters = new List<LedConverter>();

        /// <summary>
        /// Initializes a new instance of the <see cref="LedDrivenGroupSwapper"/> class, with the specified
        /// subordinate function specifier.
        /// </summary>
        /// <param name="controlNameSuffix">A string to be appended to the function name to generate the name
        /// of this control.</param>
        /// <param name="parentGroupNames">The names of the parent function groups (ie the ones in which
        /// the functions specified by <paramref name="parentGroupSpecifiers"/> are allocated.</param>
        /// <param name="swapPoints">The names of the group swap points of the ancestors; these should preferrably
        /// be the window indexes, since the ancestors may be open when the switch takes place, in which
        /// case they will not be closed and reopened but will instead suddenly swap from one function group
        /// to the next, without the user seeing the (ususally not very pretty) normal message copying that takes
        /// place. There needs to be one swap point for each ancestor group.</param>
        /// <param name="parentGroupSpecifiers">The specifiers of the parent function groups.</param>
        /// <param name="functionDetails">The details of the functions that will determine the state of the group swapping.
        /// If there are no functions specified, then the group swap will be tied just to the parent group, and when
        /// it closes, it will be put back into its original place.</param>
        public LedDrivenGroupSwapper(string controlNameSuffix, string[] parentGroupNames,
            string[] swapPoints, FunctionGroupSpecifier[] parentGroupSpecifiers,
                FunctionDetails[] functionDetails)
        {
            // The swap points decide the loop count, so parentGroupNames and each detail's
            // NewContainedGroupNames and GroupSpecifiers need at least as many entries as
            // swapPoints, or the loop throws IndexOutOfRangeException.
            int parentNameCount = swapPoints.Length;

            // An empty details array leaves no converters and no container swapper, so the
            // instance never swaps anything.
            foreach (var functionDetail in functionDetails)
            {
                FunctionGroupSwapper groupSwapper;
                if (functionDetail.FunctionId != null)
                {
                    var functionId = functionDetail.FunctionId;
                    // The converter's name is the function name followed by the suffix; it is
                    // given this swapper as owner so that an LED turning off can call back into
                    // HandleLedSwitchOff.
                    var converter = new LedConverter($"{functionId.Name}{controlNameSuffix}", functionId.Regularity, functionId.Regular,
                        functionId.Index, this);
                    ledConverters.Add(converter);
                    // Registers the converter against the function at its location, so later
                    // Prepare and Display calls arrive with that function's LED state.
                    Assigner.TheAssigner.AssignById(converter, functionDetail.FunctionId,
                        functionDetail.FunctionId.Location);

                    // Note: the originally installed function group may still be present in the swapping mechanism. This
                    // needs to be dealt with once we get the message from the function that this swap group is
                    // actually to be in place. 
                    groupSwapper = converter.FunctionGroupSwapper;
                }
                else
                {
                    // no function, just require the container to be removed when
                    // the group is deleted.
                    groupSwapper = containerSwapper = new FunctionGroupSwapper();
                }

                for (int i = 0; i < parentNameCount; ++i)
                {
                    // Select the ancestor for every specified group (note that there can be one ancestor
                    // for timetable groups, ie the electronic ones).
                    var details = new GroupPairSelector
                    {
                        parentGroupName = parentGroupNames[i],
                        newGroupName = functionDetail.NewContainedGroupNames[i],
                        newGroupSpecifier = functionDetail.GroupSpecifiers[i]
                    };

                    // For every swap point, adds one id pair per parent specifier. With 2 swap
                    // points and 3 parent specifiers, this swapper gets 2 groups of 3 pairs.
                    groupSwapper.AddGroups(swapPoints[i],
                        parentGroupSpecifiers.Select(details.SelectPair));
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LedDrivenGroupSwapper"/> class with the specified parent group name and specifier.
        /// </summary>
        /// <param name="controlNameSuffix">A string to be appended to the function name to generate the name
        /// of this control.</param>
        /// <param name="parentGroupName">The name of the parent function group (ie the one in which
        /// the functions specified by <paramref name="groupSpecifiers"/> are allocated.</param>
        /// <param name="swapPoint">The name of the group swap point of the ancestors; this should preferrably
        /// be the window index, since the ancestors may be open when the switch takes place, in which
        /// case they will not be closed and reopened but will instead suddenly swap from one function group
        /// to the next, without the user seeing the (ususally not very pretty) normal message copying that takes
        /// place.</param>
        /// <param name="groupSpecifiers">The specifiers of the parent function group.</param>
        /// <param name="functionDetails">The details of the functions that will determine the state of the group swapping.
        /// If there are no functions specified, then the group swap will be tied just to the parent group, and when
        /// it closes, it will be put back into its original place.</param>
        public LedDrivenGroupSwapper(string controlNameSuffix, string parentGroupName, string swapPoint,
            FunctionGroupSpecifier[] groupSpecifiers, FunctionDetails[] functionDetails)
            : this(controlNameSuffix, new[] { parentGroupName }, new[] {swapPoint}, groupSpecifiers,
                  functionDetails)
        { }

        /// <summary>
        /// Deal with the parent group switching off (so that non-list groups put themselves back)
        /// </summary>
        public void HandleLedSwitchOff()
        {
            // If there is no current function, then there is no function that can/should put the
            // first function group into its main group. But if this group requires that activity
            // at swap, then get it to do its swap out now.
            if (containerSwapper != null &&
                !ledConverters.Any(wi => wi.IsLedOn))
                containerSwapper.Swap();
        }
    }
}
