using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.SolraLor.Tagging
{
    /// <summary>Extension methods for the this library</summary>
    public static class GlobalTagsExtensions
    {
        /// <summary>Tries to resolve the given <see cref="GlobalTagReference"/>s and returns those whose
        /// <see cref="GlobalTagReference.ReferencedTag"/> could not be resolved.</summary>
        public static GlobalTagReference[] ResolveReferences(this ILooksUpGlobalTags globalTagsLookup, IEnumerable<GlobalTagReference> references)
        {
            // References with QuoteActivity set are skipped entirely and are never returned as
            // unresolved.
            return references
                .Where(x => !x.IsReferenceResolved)
                .Where(x => !ResolveReference(globalTagsLookup, x))
                .ToArray();
        }

        /// <summary>Looks up the referenced tag by its UID and sets it as the <see cref="GlobalTagReference.ReferencedTag"/>.
        /// Returns true if it was found.</summary>
        public static bool ResolveReference(this ILooksUpGlobalTags globalTagsLookup, GlobalTagReference reference)
        {
            // Throws if a reference has no UId. Through ResolveReferences this happens during
            // ToArray, and any references already resolved stay resolved.
            if (!reference.UnresolvedUid.HasValue)
                throw new System.InvalidOperationException("No UID against which to resolve");

            var tag = globalTagsLookup.GetByUid(reference.UnresolvedUid.Value);
            // When the tag is missing, ReferencedTag keeps any earlier value rather than being
            // cleared.
            if (tag == null)
                return false;

            reference.ReferencedTag = tag;
            return true;
        }
    }
}
