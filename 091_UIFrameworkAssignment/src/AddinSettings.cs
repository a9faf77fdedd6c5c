/*
 * Extension methods that build the identifier types from an AssignerScope, copying its Regularity,
 * Regular and Index into each new id. Control, control group and function group names are the
 * scope's NamePrefix followed by the given suffix, so prefix "Edit." with "Copy" gives
 * "Edit.Copy".
 */
namespace UIFramework.Assignment
{
    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework.Assigner;

    internal static class AddinSettings
    {
        public static ControlId ConnectConfig(this AssignerScope captionList, string firstQuery)
            => new ControlId(captionList.NamePrefix + firstQuery, captionList.Regularity, captionList.Regular, captionList.Index);

        public static ControlGroupId JoinPlugin(this AssignerScope captionList, string firstQuery = "")
            => new ControlGroupId(captionList.NamePrefix + firstQuery, captionList.Regularity, captionList.Regular, captionList.Index);

        /// <summary>
        /// Unlike the other builders, the function id takes the given name without NamePrefix and
        /// adds a location, which is ActiveElement unless one is passed.
        /// </summary>
        public static NetworkFunctionId AddWindow(this AssignerScope captionList, string firstQuery, AssignerFunctionLocation optionsHandle = AssignerFunctionLocation.ActiveElement)
            => new NetworkFunctionId(firstQuery, captionList.Regularity, captionList.Regular, captionList.Index, optionsHandle);

        public static FunctionGroupId QuoteSolution(this AssignerScope captionList, string firstQuery = "")
            => new FunctionGroupId(captionList.NamePrefix + firstQuery, captionList.Regularity, captionList.Regular, captionList.Index);
    }
}
