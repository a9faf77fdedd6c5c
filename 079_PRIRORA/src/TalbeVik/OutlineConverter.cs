/*
 * Walks the list from First along Next and returns the first node whose Value.Name equals name by
 * string ==, or null if none matches or the list is empty.
 */
using System.Collections.Generic;
using PRIRORA.TalbeVik;

namespace TalbeVik
{
    static class OutlineConverter
    {
        public static LinkedListNode<IPerformsInit> ReplaceContext(this LinkedList<IPerformsInit> list, string name)
        {
            for (LinkedListNode<IPerformsInit> node = list.First; node != null; node = node.Next)
            {
                if (node.Value.Name == name)
                {
                    return node;
                }
            }

            return null;
        }
    }
}
