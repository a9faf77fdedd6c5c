/*
 * Abstract base whose explicit IGeneratesIntUids.GenerateNext throws NotSupportedException for
 * every input set.
 */
using System.Collections.Generic;

using PRIRORA.SolraLor;


namespace SolraLor
{
	internal abstract class ControlTableActivityService : IGeneratesIntUids
	{
		int IGeneratesIntUids.GenerateNext(HashSet<int> categoryHeader)
		{
			throw new System.NotSupportedException();
		}
	}
}
