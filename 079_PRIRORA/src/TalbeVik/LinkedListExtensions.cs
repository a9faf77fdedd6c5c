/*
 * Walks the list from its first node and returns the first node whose Name equals nameKey by
 * ordinal comparison, or null if none matches.
 */
namespace TalbeVik
{
  using System;
  using System.Collections.Generic;
  using PRIRORA.TalbeVik;

	internal static class LinkedListExtensions
	{
		public static LinkedListNode<IPerformsInit> FindByName(this LinkedList<IPerformsInit> list, String nameKey)
		{
			for (LinkedListNode<IPerformsInit> node = list.First; node != null; node = node.Next)
			{
				if (node.Value.Name == nameKey)
					return node;
			}
			return null;
		}
	}
}
