/*
 * Double-valued achieved-gain control whose starting value depends on the process: 0 normally, or
 * +100 when running on a console or pretending to. It registers the same three part types as the
 * gain offset control.
 */
namespace SolraLor.GenericControl
{
    using GenericFunction;
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.SolraLor.Parameters;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// A double handling control for achieved gains.
    /// </summary>
    internal sealed class StoreEditorRegistryTree : MenuItemContextRegistryTree
    {
        private static readonly string[] categoryEnabled = { "AcGn", "Achieved Gain" };

        /// <summary>
        /// True if either ProcessUtil flag is set, so pretending alone is enough to switch the
        /// start value.
        /// </summary>
        internal static bool HideEmulator => ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole;

        public StoreEditorRegistryTree(FunctionId urlList)
            : base(StoreEditorRegistryTree.AttachEditor())
        {
            this.PrintFunction(
                new ComponentEditorRegistryTree(urlList, DisplayAs.Decibels, StoreEditorRegistryTree.categoryEnabled, this),
                new CommandServiceRegistryTree(this),
                new ImageEditorRegistryTree(this));
        }

        private static double AttachEditor()
        {
            if (!StoreEditorRegistryTree.HideEmulator)
            {
                return sessionInitialized;
            }

            return reasonCache;
        }
    }
}
