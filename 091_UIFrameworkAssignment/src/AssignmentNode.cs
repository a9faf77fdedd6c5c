/*
 * Abstract base of the assignment tree; its Children yields an empty sequence unless a subclass
 * overrides it.
 */
using System.Collections.Generic;

namespace UIFramework.Assignment
{
    internal abstract class AssignmentNode
    {
        protected AssignmentNode()
        {

        }

        public virtual IEnumerable<AssignmentNode> Children
        {
            get
            {
                yield break;
            }
        }
    }
}
