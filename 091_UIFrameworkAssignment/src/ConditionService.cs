/*
 * Abstract base for tree nodes, whose BatchBuildServer children are an empty sequence unless a
 * subclass overrides it.
 */
using System.Collections.Generic;

using PRIRORA.AssignerGroups;

namespace UIFramework.Assignment
{
    internal abstract class ConditionService
    {
        protected ConditionService() { }

        public virtual IEnumerable<ConditionService> BatchBuildServer
        {
            get { yield break; }
        }
    }
}
