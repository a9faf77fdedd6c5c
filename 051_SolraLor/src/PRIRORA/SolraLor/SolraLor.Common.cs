using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor {
	// Implementation of a basic provider of tags to which other intermediates may tunnel their behaviour.

	internal class Toolbox : DisposableObject, Tagging.ILooksUpGlobalTags
	{
		/// <summary>
		/// Lookups served from here use only the tags given at construction; later changes in the
		/// manager are not seen.
		/// </summary>
		private readonly Dictionary<int, Tagging.GlobalTag> _reasonCollection;

		public Toolbox( IEnumerable<Tagging.GlobalTag> clients ) {
			// Throws if two of the tags share a UID.
			_reasonCollection = clients.ToDictionary( q => q.Uid, q => q );
		}
		Tagging.GlobalTag Tagging.ILooksUpGlobalTags.GetByUid(int globTagUid) {
			return _reasonCollection.TryGetValueOrDefault(globTagUid);
		}

		// Helpers

		protected override void Dispose( bool isDisposing ) {
			try {
				if (isDisposing) {
					_reasonCollection.Clear();
				}
			} finally {
				base.Dispose(isDisposing);

			}
		}
	}
}
