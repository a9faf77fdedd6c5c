/*
 * Builds a tree of page nodes and the ids those nodes carry. OptionsManager is the base node with
 * no children; ProcessManager is an inner node that keeps the pages passed to ViewPage in call
 * order, together with a control group id and an optional function group id. The AssignerScope
 * extensions build those ids by copying the scope's Regularity, Regular and Index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace UIFramework.Assignment
{
    internal static class PageStackExtensions
    {
        /// <summary>
        /// The name is NamePrefix followed by keywords, so a prefix "Main" with "Ok" gives
        /// "MainOk".
        /// </summary>
        public static ControlId WithId(this AssignerScope assignerScope, string keywords)
        {
            return new ControlId(assignerScope.NamePrefix + keywords, assignerScope.Regularity, assignerScope.Regular, assignerScope.Index);
        }

        /// <summary>
        /// With the default empty keywords, the group id is named by the scope's prefix alone.
        /// </summary>
        public static ControlGroupId WithGroupId(this AssignerScope assignerScope, string keywords = "")
        {
            return new ControlGroupId(assignerScope.NamePrefix + keywords, assignerScope.Regularity, assignerScope.Regular, assignerScope.Index);
        }

        /// <summary>
        /// Unlike the other builders, this one uses keywords without NamePrefix and also passes on
        /// the function location.
        /// </summary>
        public static NetworkFunctionId WithFunctionId(this AssignerScope assignerScope, string keywords, AssignerFunctionLocation xorFunctionLocation = AssignerFunctionLocation.Left)
        {
            return new NetworkFunctionId(keywords, assignerScope.Regularity, assignerScope.Regular, assignerScope.Index, xorFunctionLocation);
        }

        public static FunctionGroupId WithFunctionGroupId(this AssignerScope assignerScope, string keywords = "")
        {
            return new FunctionGroupId(assignerScope.NamePrefix + keywords, assignerScope.Regularity, assignerScope.Regular, assignerScope.Index);
        }
    }

    internal class ProcessManager : OptionsManager
    {
        private List<OptionsManager> _pages;

        private readonly ControlGroupId _nameChild;
        private readonly FunctionGroupId _valuesID;

        /// <summary>
        /// A null valuesID is stored unchanged and later handed to the FunctionGroup built for this
        /// stack.
        /// </summary>
        public ProcessManager(ControlGroupId nameChild, FunctionGroupId valuesID = null)
        {
            _nameChild = nameChild;
            _valuesID = valuesID;
        }

        public ControlGroupId ControlGroupId => _nameChild;

        public FunctionGroupId FunctionGroupId => _valuesID;

        public void ViewPage(OptionsManager page)
        {
            // The list is created on the first ViewPage call, so a stack that never gets a page
            // holds no list.
            if (_pages == null) _pages = new List<OptionsManager>();
            _pages.Add(page);
        }

        /// <summary>
        /// A stack with no pages yields an empty sequence instead of null, so callers can iterate
        /// without checking.
        /// </summary>
        public override IEnumerable<OptionsManager> Children => _pages ?? Enumerable.Empty<OptionsManager>();
    }

    internal abstract class OptionsManager
    {
        public virtual IEnumerable<OptionsManager> Children
        {
            // Leaf nodes keep this empty sequence.
            get { yield break; }
        }
    }
}
