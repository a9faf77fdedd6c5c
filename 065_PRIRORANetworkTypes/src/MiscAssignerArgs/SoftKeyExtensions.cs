/*
 * Lazily flattens a soft-key menu tree into its items, depth first, yielding each node's own item
 * before those of its children.
 */
using System.Collections.Generic;

namespace PRIRORA.NetworkTypes.MiscAssignerArgs
{
    public static class SoftKeyExtensions
    {
        public static IEnumerable<SoftKeyFunctionMenuItem> ExtractItems(this IEnumerable<SoftKeyFunctionMenuNode> nodes)
        {
            foreach (SoftKeyFunctionMenuNode node in nodes)
            {
                // Nodes with no item or an empty name are skipped, but their children are still
                // visited.
                if (node.Item != null && node.Item.Name != string.Empty)
                    yield return node.Item;

                if (node.Children.Count > 0)
                {
                    foreach (SoftKeyFunctionMenuItem item in node.Children.ExtractItems())
                    {
                        yield return item;
                    }
                }
            }
        }
    }
}
