/*
 * Leaf node of the assignment tree that pairs one control id with an optional function id.
 */
using PRIRORA.NetworkTypes;

namespace UIFramework.Assignment
{
    internal class ControlNode : AssignmentNode
    {
        private readonly ControlId controlId;
        private readonly NetworkFunctionId functionId;

        /// <summary>
        /// The function id defaults to null, which GroupNodeExtensions later replaces with
        /// GroupBuilder.NoFunctionId.
        /// </summary>
        public ControlNode(ControlId controlId, NetworkFunctionId functionId = null)
        {
            this.controlId = controlId;
            this.functionId = functionId;
        }

        public ControlId ControlId => controlId;
        public NetworkFunctionId FunctionId => functionId;
    }
}
