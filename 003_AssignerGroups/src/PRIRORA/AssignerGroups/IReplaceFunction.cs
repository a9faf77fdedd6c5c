using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Interface to a function aware group swapper, which can rename functions or change them at run time.
    /// </summary>
    public interface IReplaceFunction
    {
        /// <summary>
        /// Clears this instance.
        /// </summary>
        void Clear();

        /// <summary>
        /// Replaces the function at the specified index, which will update the name
        /// to the new label, but it will not make this installation permanent.
        /// </summary>
        /// <param name="index">The index. Not range checked</param>
        /// <param name="newId">The new function Id.</param>
        /// <param name="reapplyFunctions">Set to false to prevent the new function from taking effect. Useful when
        /// specifying a new function in InitialiseComponent. Once specified in InitialiseComponent, it's best not
        /// to cntinually reinstall it.</param>
        void ReplaceFunction(int index, NetworkFunctionId newId, bool reapplyFunctions = true);

        /// <summary>
        /// Rename a function if it is current witin the group selection function set
        /// </summary>
        /// <param name="index">The function index to set</param>
        /// <param name="functionLabel">The new label to give it.</param>
        void RenameFunction(int index, string functionLabel);
    }
}
