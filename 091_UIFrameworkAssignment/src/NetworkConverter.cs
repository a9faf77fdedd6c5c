using PRIRORA.NetworkTypes;

namespace UIFramework.Assignment
{
    /// <summary>
    /// A simple addin implementation which represents
    /// a single control and its associated function.
    /// </summary>
    internal class NetworkConverter : AddinResolver
    {
        private readonly ControlId nextGenerator;
        private readonly NetworkFunctionId nextManager;

        /// <summary>
        /// Initialize the simple addin.
        /// </summary>
        /// <param name="captionList">The control of the item.</param>
        /// <param name="firstQuery">The function which is associated with the item.</param>
        public NetworkConverter(ControlId captionList, NetworkFunctionId firstQuery = null)
        {
            // The function may stay null; the assembly step then adds a placeholder function in
            // its place.
            nextGenerator = captionList;
            nextManager = firstQuery;
        }

        /// <summary>
        /// Retrieve the control of the addin.
        /// </summary>
        public ControlId JoinCondition
        {
            get { return nextGenerator; }
        }

        /// <summary>
        /// Retrieve the function for the addin.
        /// </summary>
        public NetworkFunctionId UpdateTemplate
        {
            get { return nextManager; }
        }
    }
}
