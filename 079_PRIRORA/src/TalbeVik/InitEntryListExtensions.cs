/*
 * Searches an init entry list linearly from its head and returns the first node whose Name equals
 * the given name by ordinal comparison, or null when none does.
 */
namespace TalbeVik
{
    using System.Collections.Generic;
    using PRIRORA.TalbeVik;

    internal static class InitEntryListExtensions
    {
        public static LinkedListNode<IPerformsInit> FindByName(this LinkedList<IPerformsInit> linkedList, string name)
        {
            for (var item = linkedList.First; item != null; item = item.Next)
            {
                if (item.Value.Name == name)
                    return item;
            }
            return null;
        }
    }
}
