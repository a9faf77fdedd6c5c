using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Class handling a set of radio buttons for selecting a group dependent on which button is pressed. The
    /// groups are in a list of groups, all of which have an ancestor function group specified.
    /// </summary>
    public class RadioGroupSelectionFunctions
    {
        /// <summary>
        /// Shared by every selector built here, so they cancel each other; other button groups can
        /// join it through IntercancelSet.
        /// </summary>
        private readonly GroupSelectionFunctionIntercancelSet intercancelSet;

        /// <summary>
        /// Holds one parent/new name pair and an optional specifier; the new id falls back to the
        /// parent specifier when newGroupSpecifier is null.
        /// </summary>
        class GroupPairSelector
        {
            public string parentGroupName;
            public FunctionGroupSpecifier newGroupSpecifier;
            public string newGroupName;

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
            /// function group with which to link the required group swap operation, and that for the preceding function,
            /// if any.
            /// </summary>
            /// <param name="name">The name of the function.</param>
            /// <param name="legends">The legends for this switch - one per full and unselected light</param>
            /// <param name="newContainedGroupName">The name to use for the new group that will contain the new function.</param>
            /// <param name="groupSpecifier">A function group specifier containing the function whose allocation and index will be used
            /// to locate the position in the containing group to place this set of lights.</param>
            /// <param name="baseColour">The base colour of this group of lights.</param>
            /// <param name="selectOnSwitchOff">if there is no function that is currently selected, then this
            /// function will be selected when the radio functions are switched off.</param>
            public FunctionDetails(string name, string[] legends, string newContainedGroupName,
                FunctionGroupSpecifier groupSpecifier = null, LedColourType baseColour = LedColourType.None,
                bool selectOnSwitchOff = false) :
                    this(name, legends, new[] { newContainedGroupName }, new[] { groupSpecifier }, baseColour, selectOnSwitchOff) { }

            /// <summary>
            /// Initializes a new instance of the <see cref="FunctionDetails"/> class with the specified function
            /// group specifier to which to link the required group swap action, plus methods for deriving
            /// the replacement groups.
            /// </summary>
            /// <param name="name">The name of the function.</param>
            /// <param name="legends">The legends for this switch - one per full and unselected light</param>
            /// <param name="newContainedGroupNames">A collection of group names that will contain this function's
            /// legend switch after the group swap.</param>
            /// <param name="groupSpecifiers">A collection of function group specifiers containing the
            /// function whose allocation and index will be used to locate the position in the containing group
            /// to place this set of lights.</param>
            /// <param name="baseColour">The base colour of this group of lights.</param>
            /// <param name="selectOnSwitchOff">if there is no function that is currently selected, then this
            /// function will be selected when the radio functions are switched off.</param>
            public FunctionDetails(string name, string[] legends, string[] newContainedGroupNames,
                FunctionGroupSpecifier[] groupSpecifiers = null, LedColourType baseColour = LedColourType.None,
                bool selectOnSwitchOff = false)
            {
                Name = name;
                Legends = legends;
                NewContainedGroupNames = newContainedGroupNames;
                BaseColour = baseColour;
                SelectOnSwitchOff = selectOnSwitchOff;
                // A null specifier array becomes one null per new group name, so
                // GroupSpecifiers[i] can be read for every swap point index that the names cover;
                // each null falls back to the parent specifier in SelectPair.
                GroupSpecifiers = groupSpecifiers ??
                    Enumerable.Repeat((FunctionGroupSpecifier)null, newContainedGroupNames.Length).ToArray();
            }

            /// <summary>
            /// Gets the name of the function.
            /// </summary>
            /// <value>The name of the function.</value>
            public string Name { get; private set; }

            /// <summary>
            /// Gets the legends for the switches.
            /// </summary>
            /// <value>The legends.</value>
            public string[] Legends { get; private set; }

            /// <summary>
            /// Gets the new group names, that will contain the function iff its legend is on.
            /// </summary>
            /// <value>The new containing group names</value>
            public string[] NewContainedGroupNames { get; private set; }

            /// <summary>
            /// Gets the base colour of this set of lights.
            /// </summary>
            /// <value>The base colour.</value>
            public LedColourType BaseColour { get; private set; }

            /// <summary>
            /// Gets a value indicating whether this instance has a position that will be used if no
            /// other radio function is in action when this set of radio functions is removed.
            /// </summary>
            /// <value><c>true</c> if this instance has a position that will be used if no radio functions
            /// are activated; otherwise, <c>false</c>.</value>
            public bool SelectOnSwitchOff { get; private set; }
            /// <summary>
            /// Gets an array of the function group specifiers.
            /// </summary>
            /// <value>Each FunctionGroupSpecifier instance paired with the new group name.</value>
            public FunctionGroupSpecifier[] GroupSpecifiers { get; private set; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadioGroupSelectionFunctions"/> class, with the specified
        /// functions.
        /// </summary>
        /// <param name="selFunctionRegularity">The regularity of the selection functions of this set of 
        /// group swaps.</param>
        /// <param name="selFunctionRegular">The regular of the functions of this set of 
        /// group swaps.</param>
        /// <param name="selFunctionIndex">The fixed digit of the names of the functions of this set of 
        /// group swaps. ie note that the relevant buttons are assumed to be in a contiguous set.</param>
        /// <param name="parentGroupNames">The names of the parent function groups (ie the ones in which
        /// the functions corresponding to <paramref name="parentGroupSpecifiers"/> are allocated. Each one of these
        /// must be the name of an ancestor.</param>
        /// <param name="swapPoints">The names of the group swap points of the ancestors; these should preferrably
        /// be the window indexes, since the ancestors may be open when the switch takes place, in which
        /// case they will not be closed and reopened but will instead suddenly swap from one function group
        /// to the next, without the user seeing the (ususally not very pretty) normal message copying that takes
        /// place. There must be one swap point for each ancestor group.</param>
        /// <param name="parentGroupSpecifiers">The specifiers of the parent function groups. Each of these presumably belongs
        /// to the corresponding functions in each of the parent function groups specified in <paramref name="parentGroupNames"/>.</param>
        /// <param name="functionDetails">The details of the functions that will determine the state of the group swapping.</param>
        /// <param name="baseColour">The base colour of the switches (if not overridden in their function detail specification).</param>
        public RadioGroupSelectionFunctions(AssignerRegularity selFunctionRegularity, int selFunctionRegular, int selFunctionIndex,
            string[] parentGroupNames, string[] swapPoints, FunctionGroupSpecifier[] parentGroupSpecifiers,
                FunctionDetails[] functionDetails, LedColourType baseColour = LedColourType.None)
        {
            int parentNameCount = swapPoints.Length;
            // Computed up front because every selector's last argument depends on whether any
            // detail, including later ones, is the switch-off default.
            bool have_select_on_switch_off = functionDetails.Any(fd => fd.SelectOnSwitchOff);

            intercancelSet = new GroupSelectionFunctionIntercancelSet();
            // True only for the first detail; it is cleared at the end of each pass, so only the
            // first selector gets true in that constructor argument.
            bool did_not_select_on_switch_off = true;

            foreach (var functionDetail in functionDetails)
            {
                // A detail colour of None falls back to the set's base colour. The last argument
                // is true only when some other detail is the switch-off default and this one is
                // not.
                var group_selector = new GroupSelectionFunction(functionDetail.Name, selFunctionRegularity,
                                                   selFunctionRegular, selFunctionIndex, functionDetail.Legends, intercancelSet,
                                                   functionDetail.BaseColour == LedColourType.None
                                                        ? baseColour : functionDetail.BaseColour, did_not_select_on_switch_off,
                                                   have_select_on_switch_off && !functionDetail.SelectOnSwitchOff);

                // One AddGroups call per swap point, each using the parent name, new name and
                // specifier at the same index; all of these arrays must be at least as long as
                // swapPoints.
                for (int i = 0; i < parentNameCount; ++i)
                {
                    // Select the ancestor for every specified group (note that there can be one ancestor
                    // for timetable groups, ie the electronic ones).
                    var search_function_group_specifier = new GroupPairSelector
                    {
                        parentGroupName = parentGroupNames[i],
                        newGroupName = functionDetail.NewContainedGroupNames[i],
                        newGroupSpecifier = functionDetail.GroupSpecifiers[i]
                    };

                    // We have to use this method on the specifier. The function can be used on a swap point, in
                    // which case the function specifier can be pretty much anything, but if we pass it a group name,
                    // we need to turn it into a proper group id, so look it up in the group specifier.
                    group_selector.FunctionGroupSwapper.AddGroups(swapPoints[i], parentGroupSpecifiers.Select(search_function_group_specifier.SelectPair));
                }

                // If several details set SelectOnSwitchOff, each assignment replaces the last, so
                // the final such detail becomes the set's switch-off function.
                if (functionDetail.SelectOnSwitchOff)
                {
                    // note that this call can be made any number of time, since it always specifies the same function.
                    intercancelSet.SelectOnSwitchOffFunction = group_selector;
                }
                // Cleared whether or not this detail selects on switch-off, so the flag tracks
                // position in the list, not the SelectOnSwitchOff setting.
                did_not_select_on_switch_off = false;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadioGroupSelectionFunctions"/> class, with the 
        /// specified function details and generating the same parameters for all the functions.
        /// </summary>
        /// <param name="selFunctionRegularity">The regularity of the selection functions of this set of 
        /// group swaps.</param>
        /// <param name="selFunctionRegular">The regular of the functions of this set of 
        /// group swaps.</param>
        /// <param name="selFunctionIndex">The fixed digit of the names of the functions of this set of 
        /// group swaps. ie note that the relevant buttons are assumed to be in a contiguous set.</param>
        /// <param name="parentGroupNames">The names of the parent function groups (ie the ones in which
        /// the functions corresponding to <paramref name="parentGroupSpecifiers"/> are allocated. Each one of these
        /// must be the name of an ancestor.</param>
        /// <param name="swapPoint">The name of the group swap point of the ancestors; this should preferrably
        /// be the window index, since the ancestors may be open when the switch takes place, in which
        /// case they will not be closed and reopened but will instead suddenly swap from one function group
        /// to the next, without the user seeing the (ususally not very pretty) normal message copying that takes
        /// place.</param>
        /// <param name="parentGroupSpecifiers">The specifiers of the parent function groups. Each of these presumably belongs
        /// to the corresponding functions in each of the parent function groups specified in <paramref name="parentGroupNames"/>.</param>
        /// <param name="functionDetails">The details of the functions that will determine the state of the group swapping.</param>
        /// <param name="baseColour">The base colour of the switches (if not overridden in their function detail specification).</param>
        public RadioGroupSelectionFunctions(AssignerRegularity selFunctionRegularity, int selFunctionRegular, int selFunctionIndex,
            string[] parentGroupNames, string swapPoint, FunctionGroupSpecifier[] parentGroupSpecifiers,
                FunctionDetails[] functionDetails, LedColourType baseColour = LedColourType.None) :
            this(selFunctionRegularity, selFunctionRegular, selFunctionIndex, parentGroupNames,
                // add swapPoint as necessary to make there be one for each parent group name
                parentGroupNames.Length == 1 ? new[] { swapPoint } : Enumerable.Repeat(swapPoint, parentGroupNames.Length).ToArray(),
                parentGroupSpecifiers, functionDetails, baseColour)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadioGroupSelectionFunctions"/> class, with the 
        /// specified function details and generating the same parameters for all the functions and just
        /// ine unique parent group nameand swap point.
        /// </summary>
        /// <param name="selFunctionRegularity">The regularity of the selection functions of this set of 
        /// group swaps.</param>
        /// <param name="selFunctionRegular">The regular of the functions of this set of 
        /// group swaps.</param>
        /// <param name="selFunctionIndex">The fixed digit of the names of the functions of this set of 
        /// group swaps. ie note that the relevant buttons are assumed to be in a contiguous set.</param>
        /// <param name="parentGroupName">The name of the parent function group (ie the one all of whose functions are under
        /// radio group switch control). This is the name of an ancestor.</param>
        /// <param name="swapPoint">The name of the group swap point of the ancestors; this should preferrably
        /// be the window index, since the ancestors may be open when the switch takes place, in which
        /// case they will not be closed and reopened but will instead suddenly swap from one function group
        /// to the next, without the user seeing the (ususally not very pretty) normal message copying that takes
        /// place.</param>
        /// <param name="parentGroupSpecifiers">The specifiers of the parent function group. These are the group specifiers of the ancestor
        /// group specified in <paramref name="parentGroupName"/>.</param>
        /// <param name="functionDetails">The details of the functions that will determine the state of the group swapping.</param>
        /// <param name="baseColour">The base colour of the switches (if not overridden in their function detail specification).</param>
        public RadioGroupSelectionFunctions(AssignerRegularity selFunctionRegularity, int selFunctionRegular, int selFunctionIndex,
            string parentGroupName, string swapPoint, FunctionGroupSpecifier[] parentGroupSpecifiers,
                FunctionDetails[] functionDetails, LedColourType baseColour = LedColourType.None) :
                    this(selFunctionRegularity, selFunctionRegular, selFunctionIndex,
                        new[] { parentGroupName }, new[] { swapPoint }, parentGroupSpecifiers, functionDetails, baseColour)
        {
        }

        /// <summary>
        /// Gets the intercancel set that this set of options uses. If more buttons are required in this set, or
        /// if other button groups are functionally equivalent, then they should use this object when constructing
        /// their own radio functions.
        /// </summary>
        /// <value>The intercancel set.</value>
        public GroupSelectionFunctionIntercancelSet IntercancelSet => intercancelSet;
    }
}
