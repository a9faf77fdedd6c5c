/*
 * Builds a uid-to-tag dictionary once from the given tags and answers global tag lookups from it.
 * A uid with no tag returns null. Disposing with managed resources clears the dictionary before
 * base disposal runs.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	internal class FunctionResolverConditionSet : DisposableObject, ILooksUpGlobalTags
	{
		public FunctionResolverConditionSet(IEnumerable<GlobalTag> tags)
		{
			// Two tags with the same Uid make ToDictionary throw ArgumentException, so the uids
			// passed in must be unique.
			tagsByUid = tags.ToDictionary(x => x.Uid, x => x);
		}

		GlobalTag ILooksUpGlobalTags.GetByUid(int uid)
		{
			return tagsByUid.TryGetValueOrDefault(uid, null);
		}

		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				if (canDisposeManagedResources)
				{
					tagsByUid.Clear();
				}
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}

		private readonly Dictionary<int, GlobalTag> tagsByUid;
	}
}
