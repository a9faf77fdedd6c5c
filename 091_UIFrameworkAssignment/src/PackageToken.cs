/*
 * Leaf tree node holding a control id and an optional function id. It inherits the base's empty
 * child sequence, so walks stop here.
 */
using PRIRORA.NetworkTypes;

namespace UIFramework.Assignment
{
    internal class PackageToken : ConditionService
    {
        private readonly ControlId controlId;
        public ControlId ControlId
        {
            get { return controlId; }
        }

        private readonly NetworkFunctionId functionId;
        public NetworkFunctionId FunctionId
        {
            get { return functionId; }
        }

        /// <summary>
        /// Leaving functionId null marks a token that has no function.
        /// </summary>
        public PackageToken(ControlId controlId, NetworkFunctionId functionId = null)
        {
            this.controlId = controlId;
            this.functionId = functionId;
        }
    }
}
