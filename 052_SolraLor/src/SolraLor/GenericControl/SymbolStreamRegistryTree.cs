/*
 * Gain control built around a StoreEditorRegistryTree for the given id. Its CopyBookmark answer
 * comes from the static StoreEditorRegistryTree.HideEmulator.
 */
using PRIRORA.AssignerLib;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public sealed class SymbolStreamRegistryTree : XmlFileDictionaryRegistryTree
    {
        public SymbolStreamRegistryTree(FunctionId id)
            : base(new StoreEditorRegistryTree(id))
        {
        }

        protected override bool CopyBookmark
        {
            get { return StoreEditorRegistryTree.HideEmulator; }
        }
    }
}
