/*
 * Walks the list from its head and returns the first node whose Value.Name equals name, or null if
 * none matches or the list is empty.
 */
using System.Collections.Generic;
using PRIRORA.TalbeVik;

namespace TalbeVik
{
   internal static class LinkedListEx
   {
      public static LinkedListNode<IPerformsInit> FindByName(this LinkedList<IPerformsInit> list, string name)
      {
         LinkedListNode<IPerformsInit> node = list.First;
         while (null != node)
         {
            if (node.Value.Name == name)
            {
               break;
            }
            node = node.Next;
         }

         return node;
      }
   }
}
