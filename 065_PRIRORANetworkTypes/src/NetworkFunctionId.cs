using System;
using System.Collections.Concurrent;
using System.Threading;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// FunctionId that also carries where the function lives; two ids are equal only if their
    /// exact type and location also match. Not a contract type: messages carry its parts.
    /// </summary>
    public class NetworkFunctionId : FunctionId
    {
        /// <summary>
        /// Interned instances, keyed by value, so that groups holding many equal ids share one.
        /// </summary>
        private static readonly ConcurrentDictionary<NetworkFunctionId, NetworkFunctionId> s_cache =
            new ConcurrentDictionary<NetworkFunctionId, NetworkFunctionId>();

        private static long s_cacheHits;
        private static long s_cacheMisses;

        private readonly AssignerFunctionLocation location;

        public NetworkFunctionId(string name, AssignerRegularity regularity, int regular, int index, AssignerFunctionLocation location = AssignerFunctionLocation.Here) :
            base(name, regularity, regular, index) { this.location = location; }

        public NetworkFunctionId(FunctionId functionId, AssignerFunctionLocation location = AssignerFunctionLocation.Here) : base(functionId) { this.location = location; }

        public AssignerFunctionLocation Location { get { return location; } }

        /// <summary>
        /// Returns the one shared instance equal to <paramref name="functionId"/>, adding it to the
        /// cache the first time it is seen.
        /// </summary>
        public static NetworkFunctionId Intern(NetworkFunctionId functionId)
        {
            if (functionId == null)
                return null;

            NetworkFunctionId interned;
            if (s_cache.TryGetValue(functionId, out interned))
            {
                Interlocked.Increment(ref s_cacheHits);
                return interned;
            }

            Interlocked.Increment(ref s_cacheMisses);
            return s_cache.GetOrAdd(functionId, functionId);
        }

        /// <summary>
        /// Prints the size of the intern cache and its hit and miss counts.
        /// </summary>
        public static void ShowCacheStats()
        {
            Console.WriteLine("NetworkFunctionId cache: {0} entries, {1} hits, {2} misses",
                s_cache.Count, Interlocked.Read(ref s_cacheHits), Interlocked.Read(ref s_cacheMisses));
        }

        public override string ToString() { return base.ToString() + " " + Location; }
        public bool Equals(NetworkFunctionId other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (other.GetType() != GetType()) return false;
            return base.Equals(other) && location == other.Location;
        }
        public override bool Equals(object obj) { return Equals(obj as NetworkFunctionId); }
        /// <summary>
        /// XOR of the base hash and the location hash, consistent with Equals, which compares both.
        /// </summary>
        public override int GetHashCode() { return base.GetHashCode() ^ Location.GetHashCode(); }
    }
}
